// Stand-in for the engine: keyboard input, set by the host between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // Keys the host holds down until it releases them.
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        // Keys the host pressed, waiting for the next frame.
        private static readonly HashSet<KeyCode> queuedPresses = new HashSet<KeyCode>();
        // Keys pressed for this frame only; released at its end.
        private static readonly HashSet<KeyCode> framePresses = new HashSet<KeyCode>();
        // Keys down in this frame, and those that went down in this frame.
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> wentDown = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return wentDown.Contains(key);
        }

        internal static void HostHold(KeyCode key)
        {
            held.Add(key);
        }

        internal static void HostRelease(KeyCode key)
        {
            held.Remove(key);
            queuedPresses.Remove(key);
            down.Remove(key);
        }

        // Down for exactly the next frame, then up again.
        internal static void HostPress(KeyCode key)
        {
            queuedPresses.Add(key);
        }

        // A key went down this frame when it is down now and was not at the end of the last frame.
        internal static void HostBeginFrame()
        {
            framePresses.Clear();
            framePresses.UnionWith(queuedPresses);
            queuedPresses.Clear();

            HashSet<KeyCode> wasDown = new HashSet<KeyCode>(down);
            down.Clear();
            down.UnionWith(held);
            down.UnionWith(framePresses);

            wentDown.Clear();
            wentDown.UnionWith(down);
            wentDown.ExceptWith(wasDown);
        }

        // Releases the keys that were only pressed for this frame.
        internal static void HostEndFrame()
        {
            foreach (KeyCode key in framePresses)
            {
                if (!held.Contains(key))
                {
                    down.Remove(key);
                }
            }

            framePresses.Clear();
            wentDown.Clear();
        }

        // All keys up.
        internal static void HostReset()
        {
            held.Clear();
            queuedPresses.Clear();
            framePresses.Clear();
            down.Clear();
            wentDown.Clear();
        }
    }
}
