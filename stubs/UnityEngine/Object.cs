// Stand-in for the engine: the base of every engine object. A destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Engine objects compare equal to null once destroyed. Instantiate deep-copies a GameObject
    /// hierarchy, points references inside it at the copies, and then hands the copy to the host to
    /// activate.
    /// </summary>
    public class Object
    {
        private string objectName = "";

        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }

            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object otherObject ? this == otherObject : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>Copies an asset that is not a GameObject or Component (e.g. a Material).</summary>
        protected internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.name = name + "(Clone)";
            return copy;
        }

        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }

            if (obj is GameObject || obj is Component)
            {
                EngineHost.pendingDestroys.Add(obj);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, true, position, rotation);
        }

        public static T FindFirstObjectByType<T>() where T : Object
        {
            return FindFirstObjectByType<T>(FindObjectsInactive.Exclude);
        }

        public static T FindFirstObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object
        {
            T[] found = FindObjectsByType<T>(findObjectsInactive, FindObjectsSortMode.None);
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject gameObject in EngineHost.SceneObjects)
            {
                if (findObjectsInactive == FindObjectsInactive.Exclude && !gameObject.activeInHierarchy)
                {
                    continue;
                }

                if (gameObject is T asT)
                {
                    found.Add(asT);
                }

                foreach (Component component in gameObject.components)
                {
                    if (component is T componentAsT)
                    {
                        found.Add(componentAsT);
                    }
                }
            }

            return found.ToArray();
        }

        private static T Clone<T>(T original, Transform parent, bool worldPlacement, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            GameObject sourceRoot = original as GameObject;
            if (original is Component originalComponent)
            {
                sourceRoot = originalComponent.gameObject;
            }

            if (sourceRoot == null)
            {
                return (T)original.CloneAsset();
            }

            var map = new Dictionary<Object, Object>();
            GameObject cloneRoot = CloneHierarchy(sourceRoot, null, map);
            cloneRoot.name = sourceRoot.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    CopyFields(source, pair.Value, map);
                }
            }

            if (parent != null)
            {
                cloneRoot.transform.SetParent(parent, false);
            }

            if (worldPlacement)
            {
                cloneRoot.transform.position = position;
                cloneRoot.transform.rotation = rotation;
            }

            EngineHost.Activate(cloneRoot);
            return (T)map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Transform cloneParent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform.GetType());
            clone.activeSelfValue = source.activeSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            map[source.transform] = clone.transform;
            source.transform.CopyTo(clone.transform);
            if (cloneParent != null)
            {
                clone.transform.SetParent(cloneParent, false);
            }

            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }

                Component copy = clone.AddComponentSilently(component.GetType());
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)copy).enabledValue = behaviour.enabledValue;
                }

                map[component] = copy;
            }

            foreach (Transform child in source.transform.children)
            {
                CloneHierarchy(child.gameObject, clone.transform, map);
            }

            return clone;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != null && type != typeof(Component) && type != typeof(Behaviour)
                && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineType || IsSerialized(field))
                    {
                        field.SetValue(target, CopyValue(field.GetValue(source), map));
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
            {
                return false;
            }

            return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null field of a [Serializable] class type stays null here, whereas Unity's
            // serializer fills such a field with a new instance.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }

            if (value is Object engineObject)
            {
                return map.TryGetValue(engineObject, out Object mapped) ? mapped : value;
            }

            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }

                return copy;
            }

            Type type = value.GetType();
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }

                return copy;
            }

            // Dictionaries are copied with their values remapped, though Unity's serializer skips
            // Dictionary fields, so a Unity clone keeps the value its own initializers gave it.
            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                {
                    copy[entry.Key] = CopyValue(entry.Value, map);
                }

                return copy;
            }

            if (type.IsSerializable && !type.Assembly.GetName().Name.StartsWith("System") && type.Assembly != typeof(object).Assembly)
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }

            // Any other reference, such as a HashSet or an instance of a class without
            // [Serializable], is shared between original and clone; Unity does not serialize such
            // fields, so its clone keeps its own constructed value.
            return value;
        }
    }
}
