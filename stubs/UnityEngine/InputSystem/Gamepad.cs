// Stand-in for the engine: the gamepad; none is connected until the host connects one.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Holds one pad at most, made only by the host; unlike Unity's Gamepad, it has no west button,
    /// shoulders, triggers or right stick.
    /// </summary>
    public class Gamepad
    {
        public static Gamepad current { get; private set; }

        public ButtonControl buttonSouth { get; } = new ButtonControl();
        public ButtonControl buttonEast { get; } = new ButtonControl();
        public ButtonControl buttonNorth { get; } = new ButtonControl();
        public StickControl leftStick { get; } = new StickControl();
        public DpadControl dpad { get; } = new DpadControl();

        private Gamepad()
        {
        }

        // Connects a pad if none is connected; returns the connected one.
        internal static Gamepad HostConnect()
        {
            if (current == null)
            {
                current = new Gamepad();
            }

            return current;
        }

        internal static void HostBeginFrame()
        {
            if (current == null)
            {
                return;
            }

            current.buttonSouth.BeginFrame();
            current.buttonEast.BeginFrame();
            current.buttonNorth.BeginFrame();
        }

        internal static void HostEndFrame()
        {
            if (current == null)
            {
                return;
            }

            current.buttonSouth.EndFrame();
            current.buttonEast.EndFrame();
            current.buttonNorth.EndFrame();
        }

        // Disconnects the pad.
        internal static void HostReset()
        {
            current = null;
        }
    }
}
