// Stand-in for Unity 5's UnityEngine.Quaternion: a rotation; Euler angles in Unity's order (z, then x, then y), LookRotation, Lerp.
using System;

namespace UnityEngine
{
    public struct Quaternion
    {
        /// <summary>
        /// In Unity the fields x, y, z and w are public, as are AngleAxis, FromToRotation and
        /// Inverse. Here they are internal to this assembly.
        /// </summary>
        internal float x;
        internal float y;
        internal float z;
        internal float w;

        internal Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        /// <summary>
        /// The rotation as angles in degrees (0 to 360) about x, y and z.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                var m12 = 2f * (y * z - w * x);
                var xAngle = (float)Math.Asin(Mathf.Clamp(-m12, -1f, 1f));
                float yAngle;
                float zAngle;
                if (Math.Abs(m12) < 0.9999f)
                {
                    yAngle = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
                    zAngle = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
                }
                else
                {
                    yAngle = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
                    zAngle = 0f;
                }
                return new Vector3(Wrap(xAngle * Mathf.Rad2Deg), Wrap(yAngle * Mathf.Rad2Deg), Wrap(zAngle * Mathf.Rad2Deg));
            }
        }

        private static float Wrap(float degrees)
        {
            degrees %= 360f;
            return degrees < 0f ? degrees + 360f : degrees;
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1f, 0f, 0f)) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        internal static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            var half = angle * Mathf.Deg2Rad * 0.5f;
            var unit = axis.normalized * (float)Math.Sin(half);
            return new Quaternion(unit.x, unit.y, unit.z, (float)Math.Cos(half));
        }

        /// <summary>
        /// The shortest rotation that turns the direction from to the direction to.
        /// </summary>
        internal static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            var axis = Vector3.Cross(from, to);
            if (axis == Vector3.zero)
            {
                axis = Vector3.Cross(from, new Vector3(1f, 0f, 0f));
                axis = axis == Vector3.zero ? Vector3.up : axis;
            }
            return AngleAxis(Vector3.Angle(from, to), axis);
        }

        internal static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        /// <summary>
        /// The rotation that turns Vector3.forward to forward, with its up towards upwards.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // Unity returns identity for a zero forward vector and logs a message. Here zAxis and
            // yAxis become zero and xAxis falls back to (1, 0, 0), so trace is 1 and s is 0.5 / √2
            // ≈ 0.354. The result is (0, 0, 0, ≈0.707), which is not of unit length, and nothing
            // is logged.
            var zAxis = forward.normalized;
            var xAxis = Vector3.Cross(upwards, zAxis).normalized;
            if (xAxis == Vector3.zero)
            {
                xAxis = new Vector3(1f, 0f, 0f);
            }
            var yAxis = Vector3.Cross(zAxis, xAxis);
            var trace = xAxis.x + yAxis.y + zAxis.z;
            if (trace > 0f)
            {
                var s = 0.5f / (float)Math.Sqrt(trace + 1f);
                return new Quaternion((yAxis.z - zAxis.y) * s, (zAxis.x - xAxis.z) * s, (xAxis.y - yAxis.x) * s, 0.25f / s);
            }
            if (xAxis.x > yAxis.y && xAxis.x > zAxis.z)
            {
                var s = 2f * (float)Math.Sqrt(1f + xAxis.x - yAxis.y - zAxis.z);
                return new Quaternion(0.25f * s, (yAxis.x + xAxis.y) / s, (zAxis.x + xAxis.z) / s, (yAxis.z - zAxis.y) / s);
            }
            if (yAxis.y > zAxis.z)
            {
                var s = 2f * (float)Math.Sqrt(1f + yAxis.y - xAxis.x - zAxis.z);
                return new Quaternion((yAxis.x + xAxis.y) / s, 0.25f * s, (zAxis.y + yAxis.z) / s, (zAxis.x - xAxis.z) / s);
            }
            var t = 2f * (float)Math.Sqrt(1f + zAxis.z - xAxis.x - yAxis.y);
            return new Quaternion((zAxis.x + xAxis.z) / t, (zAxis.y + yAxis.z) / t, 0.25f * t, (xAxis.y - yAxis.x) / t);
        }

        /// <summary>
        /// Interpolates along the shorter way and normalizes; t clamped to [0, 1].
        /// </summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            var sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
            var q = new Quaternion(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t, a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
            var length = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            var u = new Vector3(rotation.x, rotation.y, rotation.z);
            var t = Vector3.Cross(u, point) * 2f;
            return point + t * rotation.w + Vector3.Cross(u, t);
        }
    }
}
