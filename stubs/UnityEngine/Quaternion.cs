// Stand-in for the engine: rotation value type (unit quaternion).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static Quaternion identity => new Quaternion { x = 0f, y = 0f, z = 0f, w = 1f };

        /// <summary>
        /// Rotation from angles in degrees about each axis. The rotations are applied Z first,
        /// then X, then Y, so the result is qY * qX * qZ.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion aboutX = AxisRotation(1f, 0f, 0f, x);
            Quaternion aboutY = AxisRotation(0f, 1f, 0f, y);
            Quaternion aboutZ = AxisRotation(0f, 0f, 1f, z);
            return aboutY * aboutX * aboutZ;
        }

        // Rotation by angleDegrees about the unit axis (ax, ay, az).
        private static Quaternion AxisRotation(float ax, float ay, float az, float angleDegrees)
        {
            float half = angleDegrees * Mathf.Deg2Rad * 0.5f;
            float sine = MathF.Sin(half);
            return new Quaternion { x = ax * sine, y = ay * sine, z = az * sine, w = MathF.Cos(half) };
        }

        // The rotation that undoes q.
        internal static Quaternion Inverse(Quaternion q)
        {
            float lengthSquared = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (lengthSquared == 0f)
            {
                return identity;
            }

            return new Quaternion
            {
                x = -q.x / lengthSquared,
                y = -q.y / lengthSquared,
                z = -q.z / lengthSquared,
                w = q.w / lengthSquared,
            };
        }

        // Composition: the result rotates by b first, then by a.
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion
            {
                x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z,
            };
        }

        // Rotates the vector v by q.
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // t = 2 * (q.xyz cross v); result = v + w * t + (q.xyz cross t)
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);

            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
        }
    }
}
