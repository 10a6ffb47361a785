// Stands in for the Unity engine: the Quaternion rotation type.
using System;

namespace UnityEngine
{
    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Math.PI / 360.0, hy = y * Math.PI / 360.0, hz = z * Math.PI / 360.0;
            double sx = Math.Sin(hx), cx = Math.Cos(hx), sy = Math.Sin(hy), cy = Math.Cos(hy), sz = Math.Sin(hz), cz = Math.Cos(hz);
            return new Quaternion((float)(cy * sx * cz + sy * cx * sz), (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz), (float)(cy * cx * cz + sy * sx * sz));
        }

        public Vector3 eulerAngles
        {
            get
            {
                double qx = x, qy = y, qz = z, qw = w, n = qx * qx + qy * qy + qz * qz + qw * qw;
                double s = n > 0.0 ? 2.0 / n : 0.0;
                double m00 = 1 - s * (qy * qy + qz * qz), m01 = s * (qx * qy - qw * qz), m02 = s * (qx * qz + qw * qy);
                double m10 = s * (qx * qy + qw * qz), m11 = 1 - s * (qx * qx + qz * qz), m12 = s * (qy * qz - qw * qx);
                double m22 = 1 - s * (qx * qx + qy * qy);
                double ex, ey, ez;
                if (Math.Abs(m12) < 1 - 1E-10) { ex = Math.Asin(-m12); ey = Math.Atan2(m02, m22); ez = Math.Atan2(m10, m11); }
                else if (m12 < 0) { ex = Math.PI / 2; ey = Math.Atan2(m01, m00); ez = 0; }
                else { ex = -Math.PI / 2; ey = Math.Atan2(-m01, m00); ez = 0; }
                return new Vector3(To360(ex), To360(ey), To360(ez));
                static float To360(double rad) { double d = rad * 180.0 / Math.PI % 360.0; float f = (float)(d < 0 ? d + 360.0 : d); return f >= 360f || f == 0f ? 0f : f; }
            }
            set { this = Euler(value); }
        }

        public Quaternion normalized
        {
            get { float mag = (float)Math.Sqrt(Dot(this, this)); return mag < Mathf.Epsilon ? identity : new Quaternion(x / mag, y / mag, z / mag, w / mag); }
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag < 1E-05f) return identity;
            double half = angle * Math.PI / 360.0, s = Math.Sin(half) / mag;
            return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            float mag = forward.magnitude;
            // A zero forward gives identity silently here; Unity also returns identity but logs
            // that the look rotation viewing vector is zero.
            if (mag < 1E-05f) return identity;
            Vector3 zAxis = forward / mag, xAxis = Vector3.Cross(upwards, zAxis);
            float xMag = xAxis.magnitude;
            if (xMag < 1E-05f) return FromToRotation(Vector3.forward, zAxis);
            xAxis /= xMag;
            return FromBasis(xAxis, Vector3.Cross(zAxis, xAxis), zAxis);
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            float fromMag = fromDirection.magnitude, toMag = toDirection.magnitude;
            if (fromMag < 1E-05f || toMag < 1E-05f) return identity;
            Vector3 f = fromDirection / fromMag, t = toDirection / toMag;
            float e = Vector3.Dot(f, t);
            Quaternion q;
            if (e < -1f + 1E-06f)
            {
                Vector3 a = Math.Abs(f.x) < Math.Abs(f.y) ? (Math.Abs(f.x) < Math.Abs(f.z) ? Vector3.right : Vector3.forward)
                    : (Math.Abs(f.y) < Math.Abs(f.z) ? Vector3.up : Vector3.forward);
                Vector3 axis = Vector3.Cross(f, a).normalized;
                q = new Quaternion(axis.x, axis.y, axis.z, 0f);
            }
            else { Vector3 v = Vector3.Cross(f, t); q = new Quaternion(v.x, v.y, v.z, 1f + e).normalized; }
            return FromBasis(q * Vector3.right, q * Vector3.up, q * Vector3.forward);
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t).normalized;
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float dot = Dot(a, b);
            if (dot < 0f) { dot = -dot; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
            if (dot >= 0.95f) return Lerp(a, b, t);
            double angle = Math.Acos(dot), inv = 1.0 / Math.Sin(angle);
            float sa = (float)(Math.Sin(angle * (1.0 - t)) * inv), sb = (float)(Math.Sin(angle * t) * inv);
            return new Quaternion(a.x * sa + b.x * sb, a.y * sa + b.y * sb, a.z * sa + b.z * sb, a.w * sa + b.w * sb);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 p)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new Vector3((1f - (yy + zz)) * p.x + (xy - wz) * p.y + (xz + wy) * p.z,
                (xy + wz) * p.x + (1f - (xx + zz)) * p.y + (yz - wx) * p.z,
                (xz - wy) * p.x + (yz + wx) * p.y + (1f - (xx + yy)) * p.z);
        }

        public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 1f - 1E-06f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public override bool Equals(object other) => other is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);

        static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        // Rotation matrix given by its columns -> quaternion, with Unity's sign convention (Shoemake).
        static Quaternion FromBasis(Vector3 c0, Vector3 c1, Vector3 c2)
        {
            float[,] m = { { c0.x, c1.x, c2.x }, { c0.y, c1.y, c2.y }, { c0.z, c1.z, c2.z } };
            float[] q = new float[4];
            float trace = m[0, 0] + m[1, 1] + m[2, 2];
            if (trace > 0f)
            {
                float root = (float)Math.Sqrt(trace + 1f);
                q[3] = 0.5f * root; root = 0.5f / root;
                q[0] = (m[2, 1] - m[1, 2]) * root; q[1] = (m[0, 2] - m[2, 0]) * root; q[2] = (m[1, 0] - m[0, 1]) * root;
            }
            else
            {
                int i = m[1, 1] > m[0, 0] ? 1 : 0;
                if (m[2, 2] > m[i, i]) i = 2;
                int j = (i + 1) % 3, k = (j + 1) % 3;
                float root = (float)Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1f);
                q[i] = 0.5f * root; root = 0.5f / root;
                q[3] = (m[k, j] - m[j, k]) * root; q[j] = (m[j, i] + m[i, j]) * root; q[k] = (m[k, i] + m[i, k]) * root;
            }
            return new Quaternion(q[0], q[1], q[2], q[3]).normalized;
        }
    }
}
