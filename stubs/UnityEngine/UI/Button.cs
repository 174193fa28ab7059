// Stand-in for the engine: UI button; its onClick is invoked by the host's click, nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Listeners are added at run time, so a clone of a button starts with a fresh event.
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}
