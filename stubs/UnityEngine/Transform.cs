// Stand-in for the engine: position, rotation and scale, local to the parent and in the world.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        private Transform parentValue;

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        internal Transform root
        {
            get { return parentValue == null ? this : parentValue.root; }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
            set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        /// <summary>Setting it turns the transform about z so its up axis points along the value (2D).</summary>
        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set
            {
                float angle = value.x == 0f && value.y == 0f ? 0f : Mathf.Atan2(-value.x, value.y) * Mathf.Rad2Deg;
                rotation = Quaternion.Euler(0f, 0f, angle);
            }
        }

        internal Vector3 lossyScale
        {
            get
            {
                Vector3 scale = localScale;
                if (parentValue == null)
                {
                    return scale;
                }

                Vector3 parentScale = parentValue.lossyScale;
                return new Vector3(scale.x * parentScale.x, scale.y * parentScale.y, scale.z * parentScale.z);
            }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
            }

            parentValue = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }

            // Only world position and rotation are restored here; localScale is left as it was.
            // Unity also adjusts the local scale, so that world scale stays the same under a
            // scaled parent.
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }

            if (!wasActive && gameObject.activeInHierarchy)
            {
                EngineHost.Activate(gameObject);
            }
            else if (wasActive && !gameObject.activeInHierarchy)
            {
                EngineHost.Deactivate(gameObject);
            }
        }

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            position = newPosition;
            rotation = newRotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 scale = localScale;
            Vector3 local = localRotation * new Vector3(point.x * scale.x, point.y * scale.y, point.z * scale.z) + localPosition;
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = parentValue == null ? point : parentValue.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(localRotation) * (local - localPosition);
            Vector3 scale = localScale;
            return new Vector3(Divide(unrotated.x, scale.x), Divide(unrotated.y, scale.y), Divide(unrotated.z, scale.z));
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }

                if (next == null)
                {
                    return null;
                }

                current = next;
            }

            return current;
        }

        /// <summary>Puts another transform in this one's place: same parent, children and local values.</summary>
        internal void ReplaceWith(Transform replacement)
        {
            CopyTo(replacement);
            replacement.parentValue = parentValue;
            if (parentValue != null)
            {
                parentValue.children[parentValue.children.IndexOf(this)] = replacement;
            }

            foreach (Transform child in children)
            {
                child.parentValue = replacement;
                replacement.children.Add(child);
            }
        }

        /// <summary>Copies the local values and those of a derived transform type onto another transform.</summary>
        internal void CopyTo(Transform target)
        {
            target.localPosition = localPosition;
            target.localRotation = localRotation;
            target.localScale = localScale;
            for (System.Type type = GetType(); type != typeof(Transform); type = type.BaseType)
            {
                if (!type.IsInstanceOfType(target))
                {
                    continue;
                }

                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(target, field.GetValue(this));
                }
            }
        }

        private static float Divide(float value, float scale)
        {
            return scale == 0f ? 0f : value / scale;
        }
    }
}
