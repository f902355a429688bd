// Stand-in for the engine: the math types the scripts use, handing the work on to System.Numerics.
using System;
using Num = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float pX, float pY) { x = pX; y = pY; }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
        public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? new Vector2(x / m, y / m) : new Vector2(0, 0); } }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float pX, float pY, float pZ) { x = pX; y = pY; z = pZ; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public void Normalize() { this = normalized; }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        // Approximate, as the engine's is.
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944e-11f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
        public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }

        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01(t); }
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta)
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            return m <= maxDelta || m == 0 ? target : current + d / m * maxDelta;
        }

        internal Num.Vector3 N { get { return new Num.Vector3(x, y, z); } }
        internal static Vector3 From(Num.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float pX, float pY, float pZ, float pW) { x = pX; y = pY; z = pZ; w = pW; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        internal Num.Quaternion N { get { return new Num.Quaternion(x, y, z, w); } }
        internal static Quaternion From(Num.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            return From(Num.Quaternion.CreateFromAxisAngle(axis.normalized.N, angle * Mathf.Deg2Rad));
        }

        // Rotation about z, then x, then y, as the engine orders euler angles.
        public static Quaternion Euler(Vector3 e)
        {
            return AngleAxis(e.y, Vector3.up) * AngleAxis(e.x, Vector3.right) * AngleAxis(e.z, Vector3.forward);
        }

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 r = this * Vector3.right, u = this * Vector3.up, f = this * Vector3.forward;
                float ex = (float)Math.Asin(Mathf.Clamp(-f.y, -1, 1)), ey, ez;
                if (Math.Abs(f.y) < 0.99999f) {
                    ey = (float)Math.Atan2(f.x, f.z);
                    ez = (float)Math.Atan2(r.y, u.y);
                } else {
                    ey = (float)Math.Atan2(-r.z, r.x);
                    ez = 0;
                }
                return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
            }
        }

        static float Wrap(float a) { a %= 360; return a < 0 ? a + 360 : a; }

        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }
        public static Quaternion LookRotation(Vector3 forward, Vector3 up)
        {
            Vector3 lZ = forward.normalized;
            Vector3 lX = Vector3.Cross(up, lZ);
            lX = lX.sqrMagnitude < 1e-12f ? Vector3.right : lX.normalized;
            Vector3 lY = Vector3.Cross(lZ, lX);
            Num.Matrix4x4 m = new Num.Matrix4x4(lX.x, lX.y, lX.z, 0, lY.x, lY.y, lY.z, 0, lZ.x, lZ.y, lZ.z, 0, 0, 0, 0, 1);
            return From(Num.Quaternion.Normalize(Num.Quaternion.CreateFromRotationMatrix(m)));
        }

        public static Quaternion Inverse(Quaternion q) { return From(Num.Quaternion.Inverse(q.N)); }

        public static float Angle(Quaternion a, Quaternion b)
        {
            float d = Math.Min(Math.Abs(Num.Quaternion.Dot(a.N, b.N)), 1);
            return (float)Math.Acos(d) * 2 * Mathf.Rad2Deg;
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float a = Angle(from, to);
            return a == 0 ? to : From(Num.Quaternion.Slerp(from.N, to.N, Math.Min(1, maxDegreesDelta / a)));
        }

        // a * b applies b first, then a.
        public static Quaternion operator *(Quaternion a, Quaternion b) { return From(Num.Quaternion.Concatenate(b.N, a.N)); }
        public static Vector3 operator *(Quaternion q, Vector3 v) { return Vector3.From(Num.Vector3.Transform(v.N, q.N)); }
        // Approximate, as the engine's is.
        public static bool operator ==(Quaternion a, Quaternion b) { return Num.Quaternion.Dot(a.N, b.N) > 0.999999f; }
        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
        public override bool Equals(object o) { return o is Quaternion && this == (Quaternion)o; }
        public override int GetHashCode() { return N.GetHashCode(); }
    }

    public struct Matrix4x4
    {
        internal Num.Matrix4x4 m;
        internal Matrix4x4(Num.Matrix4x4 pM) { m = pM; }
        /// <summary>
        /// Num.Vector3.Transform adds the translation but never divides by w, so for a projective
        /// matrix this differs from Unity's MultiplyPoint, which does divide; for affine matrices
        /// they agree.
        /// </summary>
        public Vector3 MultiplyPoint(Vector3 v) { return Vector3.From(Num.Vector3.Transform(v.N, m)); }
        public Vector3 MultiplyVector(Vector3 v) { return Vector3.From(Num.Vector3.TransformNormal(v.N, m)); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float pR, float pG, float pB) : this(pR, pG, pB, 1) { }
        public Color(float pR, float pG, float pB, float pA) { r = pR; g = pG; b = pB; a = pA; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float pX, float pY, float pWidth, float pHeight) { x = pX; y = pY; width = pWidth; height = pHeight; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 pOrigin, Vector3 pDirection) { origin = pOrigin; direction = pDirection.normalized; }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return Clamp(v, 0, 1); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Sign(float f) { return f >= 0 ? 1 : -1; }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    public static class Random
    {
        static System.Random sRandom = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : sRandom.Next(min, max); }
        /// <summary>
        /// NextDouble stays below 1, so max itself is never returned, while Unity's float Range
        /// includes max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)sRandom.NextDouble() * (max - min); }
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do { v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); } while (v.sqrMagnitude > 1);
                return v;
            }
        }
        public static Vector2 insideUnitCircle
        {
            get
            {
                Vector2 v;
                do { v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); } while (v.x * v.x + v.y * v.y > 1);
                return v;
            }
        }
    }
}
