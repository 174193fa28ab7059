// Stand-in for the engine: a gamepad button, set by the host between frames.
namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        private bool held;
        private bool queuedPress;
        private bool framePress;

        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }

        internal void HostHold()
        {
            held = true;
        }

        internal void HostRelease()
        {
            held = false;
            queuedPress = false;
        }

        // Down for exactly the next frame, then up again.
        internal void HostPress()
        {
            queuedPress = true;
        }

        // Called by Gamepad.HostBeginFrame: pressed this frame when down now and up at the end of the last.
        internal void BeginFrame()
        {
            framePress = queuedPress;
            queuedPress = false;

            bool wasPressed = isPressed;
            isPressed = held || framePress;
            wasPressedThisFrame = isPressed && !wasPressed;
        }

        // Called by Gamepad.HostEndFrame: a press made for this frame only is released.
        internal void EndFrame()
        {
            if (framePress && !held)
            {
                isPressed = false;
            }

            framePress = false;
            wasPressedThisFrame = false;
        }
    }
}
