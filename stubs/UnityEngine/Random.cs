// Stand-in for the engine: random numbers from one shared generator.

namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random Generator = new System.Random();

        // A value from min to max, both ends included.
        public static float Range(float min, float max)
        {
            // Next() gives 0 .. int.MaxValue - 1, so the fraction covers 0..1 inclusive.
            double fraction = Generator.Next() / (double)(int.MaxValue - 1);
            float value = (float)(min + ((double)max - min) * fraction);

            // Guards against rounding stepping just past either end.
            if (min <= max)
            {
                value = System.Math.Clamp(value, min, max);
            }

            return value;
        }

        // A whole number from min up to but not including max; min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }

            return Generator.Next(min, max);
        }
    }
}
