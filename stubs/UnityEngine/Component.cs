// Stand-in for the engine: a part attached to a GameObject.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject
        {
            get { return gameObjectValue; }
        }

        public Transform transform
        {
            get { return gameObjectValue.transform; }
        }

        public override string name
        {
            get { return gameObjectValue.name; }
            set { gameObjectValue.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObjectValue.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component component in gameObjectValue.components)
            {
                if (component is T asT)
                {
                    found.Add(asT);
                }
            }

            return found.ToArray();
        }

        /// <summary>Self first, then the active children depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }

            foreach (Transform child in transform.children)
            {
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }

                found = child.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }

            return default(T);
        }
    }
}
