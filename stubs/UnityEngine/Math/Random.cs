// Stand-in for UnityEngine's Random (static generator).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        // Engine.Reset starts a fresh world with a fixed seed, so a reset world runs the same way each time.
        internal static void Reset()
        {
            rng = new System.Random(0);
        }

        // In [0, 1], both ends included.
        static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return rng.Next(minInclusive, maxExclusive);
            return rng.Next(maxExclusive + 1, minInclusive + 1);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, 2f * MathF.PI), r = MathF.Sqrt(value);
                return new Vector2(MathF.Cos(a) * r, MathF.Sin(a) * r);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float zc = Range(-1f, 1f), a = Range(0f, 2f * MathF.PI), r = MathF.Sqrt(1f - zc * zc);
                return new Vector3(MathF.Cos(a) * r, MathF.Sin(a) * r, zc);
            }
        }
    }
}
