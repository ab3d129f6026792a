// Stand-in for ScriptHookVDotNet v3's GTA.Math.Vector3: a plain 3D vector with real maths.
using System;
using System.Globalization;

namespace GTA.Math
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        /// <summary>
        /// Fixed seed 0, renewed by World.Reset, so Around gives the same sequence of points after
        /// every reset.
        /// </summary>
        internal static Random Random = new Random(0);

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero => new Vector3(0f, 0f, 0f);

        public float Length() => (float)System.Math.Sqrt(X * X + Y * Y + Z * Z);

        public void Normalize()
        {
            float length = Length();
            if (length == 0f) return;
            X /= length;
            Y /= length;
            Z /= length;
        }

        /// <summary>A random point at the given distance from this one, on the same height.</summary>
        public Vector3 Around(float distance)
        {
            double angle = Random.NextDouble() * 2 * System.Math.PI;
            return this + new Vector3((float)System.Math.Cos(angle) * distance, (float)System.Math.Sin(angle) * distance, 0f);
        }

        public static float Distance(Vector3 a, Vector3 b) => (a - b).Length();

        public static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.X * f, v.Y * f, v.Z * f);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", X, Y, Z);
    }
}
