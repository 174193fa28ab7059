// Stand-in for the engine: the running application; Quit asks the host to end its loop.
namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        // For the host: set by Quit; the host's loop ends when it sees it.
        internal static bool QuitRequested;

        public static void Quit()
        {
            QuitRequested = true;
        }

        internal static void HostReset()
        {
            QuitRequested = false;
            targetFrameRate = -1;
        }
    }
}
