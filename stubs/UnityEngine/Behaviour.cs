// Stand-in for the engine: a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (value == enabledValue)
                {
                    return;
                }

                enabledValue = value;
                EngineHost.EnabledChanged(this);
            }
        }
    }
}
