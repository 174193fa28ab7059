// Stand-in for the engine: shader; only a name, plus one stable id per property name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

        // For the host: a placeholder shader with a name.
        public Shader(string name)
        {
            this.name = name;
        }

        public static int PropertyToID(string name)
        {
            lock (propertyIds)
            {
                int id;
                if (!propertyIds.TryGetValue(name, out id))
                {
                    id = propertyIds.Count + 1;
                    propertyIds.Add(name, id);
                }

                return id;
            }
        }

        // For the host: the property name of an id.
        internal static string NameOf(int id)
        {
            lock (propertyIds)
            {
                foreach (KeyValuePair<string, int> pair in propertyIds)
                {
                    if (pair.Value == id)
                    {
                        return pair.Key;
                    }
                }

                return "#" + id;
            }
        }
    }
}
