// Stand-in for the Unity engine's Random (a seedable pseudo-random generator).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // A float in [0, 1], both ends included as in Unity.
        public static float value
        {
            get { return (float)(rng.Next(0, 16777217) / 16777216.0); }
        }

        // min inclusive, max inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // min inclusive, max exclusive; min when they are equal, and (max, min] when max is below min, as Unity.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive == minInclusive) return minInclusive;
            if (maxExclusive < minInclusive) return rng.Next(maxExclusive + 1, minInclusive + 1);
            return rng.Next(minInclusive, maxExclusive);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = (float)(rng.NextDouble() * Math.PI * 2.0);
                float radius = (float)Math.Sqrt(rng.NextDouble());
                return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = (float)(rng.NextDouble() * 2.0 - 1.0);
                float angle = (float)(rng.NextDouble() * Math.PI * 2.0);
                float r = (float)Math.Sqrt(1.0 - z * z);
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }
    }
}
