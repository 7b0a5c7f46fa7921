// Stand-in for UnityEngine's Random (engine not available).
using System;

namespace UnityEngine
{
    // Xorshift128, seeded through InitState: the same seed gives the same sequence.
    public static class Random
    {
        static uint s0, s1, s2, s3;
        static int m_seed;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        public static int seed
        {
            get { return m_seed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            m_seed = seed;
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // In [0, 1], both ends included.
        public static float value { get { return (Next() & 0x7FFFFF) / (float)0x7FFFFF; } }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min included, max excluded (also when max < min); min when they are equal.
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            long span = (long)max - min;
            long r = (long)(Next() % (ulong)Math.Abs(span));
            return (int)(span > 0 ? min + r : min - r);
        }
    }
}
