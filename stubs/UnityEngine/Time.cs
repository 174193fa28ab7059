// Stand-in for the engine: frame time, advanced by the host's frame step.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameSeconds = 1f / 60f;

        internal static double scaledTime;

        public static float time
        {
            get { return (float)scaledTime; }
        }

        /// <summary>
        /// A fixed 1/60 s times timeScale, unlike Unity, which measures each frame's real duration.
        /// </summary>
        public static float deltaTime
        {
            get { return FrameSeconds * timeScale; }
        }

        public static float unscaledDeltaTime
        {
            get { return FrameSeconds; }
        }

        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        internal static void Reset()
        {
            scaledTime = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
        }
    }
}
