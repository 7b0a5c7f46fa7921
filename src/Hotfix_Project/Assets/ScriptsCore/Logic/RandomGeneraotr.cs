/*
 * A seeded linear congruential generator: the same seed always gives the same sequence.
 */
using UnityEngine;
using System;

public class RandomGeneraotr
{
	private int m_seed;

	public RandomGeneraotr(int seed)
	{
		SetSeed(seed);
	}

	public void SetSeed(int seed)
	{
		m_seed = seed;
	}

	public int RandRangeInt(int min, int max)
	{
		int rNum = GenRandNum();
		double value = min + (double)rNum/Int32.MaxValue*(max-min);
		// max comes out only when rNum equals Int32.MaxValue. For example, a range of 0 to 10 with
		// rNum at half of Int32.MaxValue gives 5.
		return Mathf.FloorToInt((float)value);
	}	

	public double RandRangeDouble(double min, double max)
	{
		int rNum = GenRandNum();
		double value = min + (double)rNum/Int32.MaxValue*(max-min);
		return value;
	}

	private int GenRandNum()
	{
		// The int multiply can overflow and wrap. The mask clears the sign bit, keeping the value
		// between 0 and Int32.MaxValue. For example, seed 0 becomes 12345.
		m_seed = (m_seed * 1103515245 + 12345) & Int32.MaxValue;
		return m_seed;
	}
}
