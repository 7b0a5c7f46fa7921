/*
 * Records the start and end of a load as seconds on the real-time clock and reports the elapsed
 * time in milliseconds, negated when the load was marked invalid.
 */
using UnityEngine;

public class StatModel {

	public static void SetLoadBeginTime(float time)
	{
		m_begin_time = time;
	}

	public static void SetLoadEndTime(float time)
	{
		m_end_time = time;
	}

	public static int GetLoadTotalTime()
	{
		int total_time = 0;
		// For example, begin 2.0 and end 3.5 give 1500. If end is still before begin, the load is
		// treated as in progress and timed up to now. An invalid load gives -1500 for the same
		// times.
		if (m_is_valid_load) {
			if(m_end_time >= m_begin_time)
			{
				total_time = (int)(1000f * (m_end_time - m_begin_time));
			}
			else
			{
				total_time = (int)(1000f * (Time.realtimeSinceStartup - m_begin_time));
			}
		}
		else {
			total_time = (int)(-1000f *(m_end_time - m_begin_time));
		}
		return total_time;
	}

	public static void SetValidLoad(bool valid)
	{
		m_is_valid_load = valid;
	}
    private static float m_begin_time = 0;
    private static float m_end_time;
    private static bool m_is_valid_load;
}
