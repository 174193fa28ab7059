// Stand-in for the engine: float math helpers.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Sin(float radians) => MathF.Sin(radians);

        public static float Cos(float radians) => MathF.Cos(radians);

        // Angle in radians of the point (x, y), from -PI to PI.
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);

        // Not called by the scripts; the renderer stand-in uses it for bounds sizes.
        internal static float Abs(float value) => MathF.Abs(value);

        public static float Min(float a, float b) => a < b ? a : b;

        public static float Max(float a, float b) => a > b ? a : b;

        public static int Max(int a, int b) => a > b ? a : b;

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }

            if (value > max)
            {
                return max;
            }

            return value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }

            if (value > max)
            {
                return max;
            }

            return value;
        }

        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        // t is clamped to 0..1, so the result never leaves the range between a and b.
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        // Steps from current toward target by at most maxDelta, without passing it.
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            float difference = target - current;
            if (MathF.Abs(difference) <= maxDelta)
            {
                return target;
            }

            return current + MathF.Sign(difference) * maxDelta;
        }

        // Like Lerp, but t is eased with -2t^3 + 3t^2 so the change starts and ends slowly.
        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }

        // Wraps t into the range 0..length (for example angles into 0..360).
        public static float Repeat(float t, float length)
        {
            return Clamp(t - MathF.Floor(t / length) * length, 0f, length);
        }

        public static int FloorToInt(float value) => (int)MathF.Floor(value);

        public static int CeilToInt(float value) => (int)MathF.Ceiling(value);
    }
}
