// Stand-in for Unity's Random: one seeded System.Random behind Unity's static calls.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random random = new System.Random();

        /// <summary>Restarts the sequence from a seed (tests use it for repeatable runs).</summary>
        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        public static float value => (float)random.NextDouble();

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = random.NextDouble() * 2.0 * Math.PI;
                double radius = Math.Sqrt(random.NextDouble());
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }

        /// <summary>In [min, max) for min &lt; max; min when equal; in (max, min] when reversed.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }

            return minInclusive < maxExclusive ? random.Next(minInclusive, maxExclusive) : random.Next(maxExclusive, minInclusive) + 1;
        }

        /// <summary>Between the two bounds, in either order.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
    }
}
