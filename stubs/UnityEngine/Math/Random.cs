// Stand-in for the Unity engine (UnityEngine.Random): the shared random number generator.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        static Random()
        {
            Engine.Resetting += () => generator = new System.Random();
        }

        /// <summary>An int from min (inclusive) to max (exclusive); min when the two are equal.</summary>
        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            if (min < max)
                return generator.Next(min, max);
            // Unity allows the bounds reversed: the result then lies in (max, min].
            return max + 1 + generator.Next(0, min - max);
        }

        /// <summary>A float from min to max, both inclusive.</summary>
        public static float Range(float min, float max)
        {
            return min + (float)generator.NextDouble() * (max - min);
        }

        /// <summary>A uniformly distributed random rotation.</summary>
        public static Quaternion rotation
        {
            get
            {
                float u1 = (float)generator.NextDouble(), u2 = (float)generator.NextDouble(), u3 = (float)generator.NextDouble();
                float a = MathF.Sqrt(1f - u1), b = MathF.Sqrt(u1);
                return new Quaternion(a * MathF.Sin(2f * MathF.PI * u2), a * MathF.Cos(2f * MathF.PI * u2),
                    b * MathF.Sin(2f * MathF.PI * u3), b * MathF.Cos(2f * MathF.PI * u3));
            }
        }
    }
}
