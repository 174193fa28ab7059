// Stand-in for the engine: material; keeps its shader and property values by id, draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Shader shader;

        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();

        // For the host: a placeholder material with a name.
        public Material(string name)
        {
            this.name = name;
        }

        // A copy with the same name, shader and values.
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            floats = new Dictionary<int, float>(source.floats);
            vectors = new Dictionary<int, Vector4>(source.vectors);
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }

        public void SetVector(int nameID, Vector4 value)
        {
            vectors[nameID] = value;
        }

        // For the host: reading back what was set.
        internal bool TryGetFloat(int nameID, out float value)
        {
            return floats.TryGetValue(nameID, out value);
        }

        internal bool TryGetVector(int nameID, out Vector4 value)
        {
            return vectors.TryGetValue(nameID, out value);
        }

        internal IEnumerable<KeyValuePair<int, float>> Floats
        {
            get { return floats; }
        }

        // Instantiate(material) makes a copy through this hook, named as the engine names clones.
        protected internal override Object CloneAsset()
        {
            Material copy = new Material(this);
            copy.name = name + "(Clone)";
            return copy;
        }
    }
}
