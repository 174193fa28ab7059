// Stand-in for the engine: a scene object holding components, active state, tag and layer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Scene object that keeps its components in a list with the Transform first, and adds itself
    /// to the host's object list when made. In this stub FindGameObjectWithTag gives null for a tag
    /// that is not defined, unlike Unity, which throws, and the tag setter accepts any string,
    /// where Unity throws for an undefined tag.
    /// </summary>
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        internal bool activeSelfValue = true;

        internal bool isAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, typeof(Transform))
        {
        }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            AddComponentSilently(transformType);
            EngineHost.allObjects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return activeSelfValue && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        internal bool InScene
        {
            get { return !destroyed && !transform.root.gameObject.isAsset; }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue)
            {
                return;
            }

            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (!wasActive && activeInHierarchy)
            {
                EngineHost.Activate(this);
            }
            else if (wasActive && !activeInHierarchy)
            {
                EngineHost.Deactivate(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = AddComponentSilently(type);
            if (EngineHost.sceneLoaded && InScene && activeInHierarchy)
            {
                EngineHost.AwakeAndEnable(component);
            }

            return component;
        }

        internal Component AddComponentSilently(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObjectValue = this;
            if (component is Transform newTransform && components.Count > 0)
            {
                transform.ReplaceWith(newTransform);
                components[0] = newTransform;
            }
            else
            {
                components.Add(component);
            }

            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }

            return default(T);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject gameObject in EngineHost.SceneObjects)
            {
                if (gameObject.name == name && gameObject.activeInHierarchy)
                {
                    return gameObject;
                }
            }

            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject gameObject in EngineHost.SceneObjects)
            {
                if (gameObject.tag == tag && gameObject.activeInHierarchy)
                {
                    return gameObject;
                }
            }

            return null;
        }
    }
}
