// Stand-in for the engine: 3D vector value type.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector3
    {
        // Two vectors count as equal when they are closer than this.
        private const float EqualityTolerance = 1e-5f;

        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);

        public float sqrMagnitude => x * x + y * y + z * z;

        public float magnitude => MathF.Sqrt(sqrMagnitude);

        // A copy of length 1, or zero when the vector is too short to have a direction.
        public Vector3 normalized
        {
            get
            {
                float length = magnitude;
                if (length > EqualityTolerance)
                {
                    return new Vector3(x / length, y / length, z / length);
                }

                return zero;
            }
        }

        // Makes this vector length 1 in place (or zero, as with normalized).
        public void Normalize()
        {
            this = normalized;
        }

        /// <summary>
        /// Turns the direction of current toward the direction of target by at most
        /// maxRadiansDelta, and moves its length toward target's length by at most
        /// maxMagnitudeDelta. If either vector is zero there is no direction to turn, so current
        /// simply moves toward target by at most maxMagnitudeDelta.
        /// </summary>
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float currentLength = current.magnitude;
            float targetLength = target.magnitude;

            if (currentLength <= EqualityTolerance || targetLength <= EqualityTolerance)
            {
                return MoveTowards(current, target, maxMagnitudeDelta);
            }

            Vector3 fromDirection = current * (1f / currentLength);
            Vector3 toDirection = target * (1f / targetLength);

            float cosine = Math.Clamp(Dot(fromDirection, toDirection), -1f, 1f);
            float angle = MathF.Acos(cosine);

            Vector3 newDirection;
            if (angle <= maxRadiansDelta)
            {
                newDirection = toDirection;
            }
            else
            {
                // Unit vector at right angles to fromDirection, in the plane of the turn.
                Vector3 across = toDirection - fromDirection * cosine;
                if (across.magnitude <= EqualityTolerance)
                {
                    // The directions are opposite, so any perpendicular will do; this one stays
                    // in the XY plane when fromDirection does.
                    across = PerpendicularTo(fromDirection);
                }

                across = across.normalized;
                newDirection = fromDirection * MathF.Cos(maxRadiansDelta) + across * MathF.Sin(maxRadiansDelta);
            }

            float newLength = Mathf.MoveTowards(currentLength, targetLength, maxMagnitudeDelta);
            return newDirection * newLength;
        }

        private static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        private static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 toTarget = target - current;
            float distance = toTarget.magnitude;
            if (distance <= maxDistanceDelta || distance == 0f)
            {
                return target;
            }

            return current + toTarget * (maxDistanceDelta / distance);
        }

        private static Vector3 PerpendicularTo(Vector3 direction)
        {
            Vector3 inPlane = new Vector3(-direction.y, direction.x, 0f);
            if (inPlane.magnitude > EqualityTolerance)
            {
                return inPlane;
            }

            // direction points along z.
            return new Vector3(1f, 0f, 0f);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 v, float factor)
        {
            return new Vector3(v.x * factor, v.y * factor, v.z * factor);
        }

        public static bool operator ==(Vector3 a, Vector3 b)
        {
            return (a - b).sqrMagnitude < EqualityTolerance * EqualityTolerance;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        // Equals is exact, so that it agrees with GetHashCode; == allows the small tolerance.
        public override bool Equals(object other)
        {
            return other is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }
}
