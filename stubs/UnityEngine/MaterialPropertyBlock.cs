// Stand-in for the engine: per-renderer material values; holds what is set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }

        public void SetColor(int nameID, Color value)
        {
            colors[nameID] = value;
        }

        // Replaces this block's values with a copy of the other's (none when it is null).
        internal void CopyFrom(MaterialPropertyBlock other)
        {
            floats.Clear();
            colors.Clear();

            if (other == null)
            {
                return;
            }

            foreach (KeyValuePair<int, float> pair in other.floats)
            {
                floats[pair.Key] = pair.Value;
            }

            foreach (KeyValuePair<int, Color> pair in other.colors)
            {
                colors[pair.Key] = pair.Value;
            }
        }

        // For the host: reading back what was set.
        internal bool TryGetFloat(int nameID, out float value)
        {
            return floats.TryGetValue(nameID, out value);
        }

        internal bool TryGetColor(int nameID, out Color value)
        {
            return colors.TryGetValue(nameID, out value);
        }
    }
}
