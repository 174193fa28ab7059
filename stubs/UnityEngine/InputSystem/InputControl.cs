// Stand-in for the engine: an input control whose value the host sets.
namespace UnityEngine.InputSystem
{
    public abstract class InputControl<TValue>
    {
        private TValue value;

        public TValue ReadValue()
        {
            return value;
        }

        // For the host: the value read from now on.
        internal void HostSet(TValue newValue)
        {
            value = newValue;
        }
    }
}
