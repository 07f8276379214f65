// Stand-in for the XNA Framework 3.1: math types (real, computed; System.Numerics does the work where it can).
using System;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float TwoPi = (float)(Math.PI * 2.0);
        public const float PiOver2 = (float)(Math.PI / 2.0);
        public const float PiOver4 = (float)(Math.PI / 4.0);

        public static float ToRadians(float degrees)
        {
            return degrees * (Pi / 180f);
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }

    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2 Zero => new Vector2(0f, 0f);

        public float Length() => (float)Math.Sqrt(X * X + Y * Y);

        public void Normalize()
        {
            float length = Length();
            X /= length;
            Y /= length;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
        public static bool operator ==(Vector2 a, Vector2 b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public override bool Equals(object obj) => obj is Vector2 v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() << 7);
        public override string ToString() => "{X:" + X + " Y:" + Y + "}";

        internal N.Vector2 ToNumerics() => new N.Vector2(X, Y);
        internal static Vector2 FromNumerics(N.Vector2 v) => new Vector2(v.X, v.Y);
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero => new Vector3(0f, 0f, 0f);
        public static Vector3 One => new Vector3(1f, 1f, 1f);
        public static Vector3 Up => new Vector3(0f, 1f, 0f);
        public static Vector3 Backward => new Vector3(0f, 0f, 1f);
        public static Vector3 UnitZ => new Vector3(0f, 0f, 1f);

        public float Length() => (float)Math.Sqrt(X * X + Y * Y + Z * Z);

        public void Normalize()
        {
            this = Normalize(this);
        }

        public static Vector3 Normalize(Vector3 v) => v / v.Length();
        public static float Distance(Vector3 a, Vector3 b) => (a - b).Length();
        public static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float amount) => a + (b - a) * amount;
        public static Vector3 Transform(Vector3 v, Matrix m) => FromNumerics(N.Vector3.Transform(v.ToNumerics(), m.ToNumerics()));
        public static Vector3 Transform(Vector3 v, Quaternion q) => FromNumerics(N.Vector3.Transform(v.ToNumerics(), q.ToNumerics()));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator *(Vector3 v, float s) => new Vector3(v.X * s, v.Y * s, v.Z * s);
        public static Vector3 operator /(Vector3 v, float s) => new Vector3(v.X / s, v.Y / s, v.Z / s);
        public static bool operator ==(Vector3 a, Vector3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object obj) => obj is Vector3 v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() << 7) ^ (Z.GetHashCode() << 14);
        public override string ToString() => "{X:" + X + " Y:" + Y + " Z:" + Z + "}";

        internal N.Vector3 ToNumerics() => new N.Vector3(X, Y, Z);
        internal static Vector3 FromNumerics(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
    }

    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public Vector4(Vector3 v, float w)
        {
            X = v.X;
            Y = v.Y;
            Z = v.Z;
            W = w;
        }

        public static Vector4 Zero => new Vector4(0f, 0f, 0f, 0f);

        internal N.Vector4 ToNumerics() => new N.Vector4(X, Y, Z, W);
        internal static Vector4 FromNumerics(N.Vector4 v) => new Vector4(v.X, v.Y, v.Z, v.W);
    }

    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static Quaternion Identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion CreateFromRotationMatrix(Matrix m) => FromNumerics(N.Quaternion.CreateFromRotationMatrix(m.ToNumerics()));
        public static Quaternion Slerp(Quaternion a, Quaternion b, float amount) => FromNumerics(N.Quaternion.Slerp(a.ToNumerics(), b.ToNumerics(), amount));

        internal N.Quaternion ToNumerics() => new N.Quaternion(X, Y, Z, W);
        internal static Quaternion FromNumerics(N.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);
    }

    public struct Plane
    {
        public Vector3 Normal;
        public float D;

        public Plane(Vector3 normal, float d)
        {
            Normal = normal;
            D = d;
        }

        internal N.Plane ToNumerics() => new N.Plane(Normal.ToNumerics(), D);
        internal static Plane FromNumerics(N.Plane p) => new Plane(Vector3.FromNumerics(p.Normal), p.D);
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        private Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity => new Matrix(1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f);

        public Vector3 Right
        {
            get => new Vector3(M11, M12, M13);
            set { M11 = value.X; M12 = value.Y; M13 = value.Z; }
        }

        public Vector3 Up
        {
            get => new Vector3(M21, M22, M23);
            set { M21 = value.X; M22 = value.Y; M23 = value.Z; }
        }

        public Vector3 Forward
        {
            get => new Vector3(-M31, -M32, -M33);
            set { M31 = -value.X; M32 = -value.Y; M33 = -value.Z; }
        }

        public Vector3 Translation
        {
            get => new Vector3(M41, M42, M43);
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }

        public static Matrix CreateRotationX(float radians) => FromNumerics(N.Matrix4x4.CreateRotationX(radians));
        public static Matrix CreateRotationY(float radians) => FromNumerics(N.Matrix4x4.CreateRotationY(radians));
        public static Matrix CreateRotationZ(float radians) => FromNumerics(N.Matrix4x4.CreateRotationZ(radians));
        public static Matrix CreateTranslation(Vector3 position) => FromNumerics(N.Matrix4x4.CreateTranslation(position.ToNumerics()));
        public static Matrix CreateScale(float scale) => FromNumerics(N.Matrix4x4.CreateScale(scale));
        public static Matrix CreateScale(Vector3 scales) => FromNumerics(N.Matrix4x4.CreateScale(scales.ToNumerics()));
        public static Matrix CreateScale(float x, float y, float z) => FromNumerics(N.Matrix4x4.CreateScale(x, y, z));
        public static Matrix CreateFromQuaternion(Quaternion q) => FromNumerics(N.Matrix4x4.CreateFromQuaternion(q.ToNumerics()));
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle) => FromNumerics(N.Matrix4x4.CreateFromAxisAngle(axis.ToNumerics(), angle));
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector) =>
            FromNumerics(N.Matrix4x4.CreateLookAt(cameraPosition.ToNumerics(), cameraTarget.ToNumerics(), cameraUpVector.ToNumerics()));
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance) =>
            FromNumerics(N.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
        public static Matrix CreateShadow(Vector3 lightDirection, Plane plane) => FromNumerics(N.Matrix4x4.CreateShadow(lightDirection.ToNumerics(), plane.ToNumerics()));

        public static Matrix Invert(Matrix matrix)
        {
            N.Matrix4x4.Invert(matrix.ToNumerics(), out N.Matrix4x4 result);
            return FromNumerics(result);
        }

        public bool Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation)
        {
            bool ok = N.Matrix4x4.Decompose(ToNumerics(), out N.Vector3 s, out N.Quaternion r, out N.Vector3 t);
            scale = Vector3.FromNumerics(s);
            rotation = Quaternion.FromNumerics(r);
            translation = Vector3.FromNumerics(t);
            return ok;
        }

        public static Matrix operator *(Matrix a, Matrix b) => FromNumerics(a.ToNumerics() * b.ToNumerics());

        internal N.Matrix4x4 ToNumerics() => new N.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
        internal static Matrix FromNumerics(N.Matrix4x4 m) => new Matrix(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44);
    }

    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public override string ToString() => "{X:" + X + " Y:" + Y + " Width:" + Width + " Height:" + Height + "}";
    }
}
