// Stand-in for UnityEngine's Random (the members the game's scripts call).
namespace UnityEngine
{
    /// <summary>
    /// Xorshift128 generator like Unity's. It starts from a fixed seed (Unity seeds from the clock),
    /// so runs repeat; InitState reseeds it.
    /// </summary>
    public static class Random
    {
        public const int DefaultSeed = 12345;

        private static uint s0, s1, s2, s3;

        static Random()
        {
            InitState(DefaultSeed);
        }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        /// <summary>A float from 0 to 1, both ends included.</summary>
        public static float value
        {
            get { return (float)(NextUInt() / (double)uint.MaxValue); }
        }

        /// <summary>A float from min to max, both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        /// <summary>An int from min up to but not including max; min when they are equal. If max is below min, the result lies in (max, min].</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            if (maxExclusive > minInclusive)
            {
                return (int)(minInclusive + (long)(NextUInt() % (ulong)((long)maxExclusive - minInclusive)));
            }
            return (int)(minInclusive - (long)(NextUInt() % (ulong)((long)minInclusive - maxExclusive)));
        }

        private static uint NextUInt()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }
    }
}
