// Stand-in for XNA Framework 3.1: Vector3 (12 bytes, as System.Numerics.Vector3).
using System.Runtime.InteropServices;
using static Microsoft.Xna.Framework.NumericsBridge;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only these members are offered here. XNA's Vector3 also has One, Down, Forward, Backward,
    /// Left, Right, Length, Reflect, Min, Max and SmoothStep.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public Vector3(float value)
        {
            this.X = value;
            this.Y = value;
            this.Z = value;
        }

        public Vector3(Vector2 value, float z)
        {
            this.X = value.X;
            this.Y = value.Y;
            this.Z = z;
        }

        public static Vector3 Zero
        {
            get { return new Vector3(0f); }
        }

        public static Vector3 Up
        {
            get { return new Vector3(0f, 1f, 0f); }
        }

        public static Vector3 UnitX
        {
            get { return new Vector3(1f, 0f, 0f); }
        }

        public static Vector3 UnitY
        {
            get { return new Vector3(0f, 1f, 0f); }
        }

        public static Vector3 UnitZ
        {
            get { return new Vector3(0f, 0f, 1f); }
        }

        public float LengthSquared()
        {
            return this.X * this.X + this.Y * this.Y + this.Z * this.Z;
        }

        public void Normalize()
        {
            this = AsXna(SN.Vector3.Normalize(AsNumerics(ref this)));
        }

        public static Vector3 operator +(Vector3 value1, Vector3 value2)
        {
            return new Vector3(value1.X + value2.X, value1.Y + value2.Y, value1.Z + value2.Z);
        }

        public static Vector3 operator -(Vector3 value1, Vector3 value2)
        {
            return new Vector3(value1.X - value2.X, value1.Y - value2.Y, value1.Z - value2.Z);
        }

        public static Vector3 operator -(Vector3 value)
        {
            return new Vector3(-value.X, -value.Y, -value.Z);
        }

        public static Vector3 operator *(Vector3 value1, Vector3 value2)
        {
            return new Vector3(value1.X * value2.X, value1.Y * value2.Y, value1.Z * value2.Z);
        }

        public static Vector3 operator *(Vector3 value, float scaleFactor)
        {
            return new Vector3(value.X * scaleFactor, value.Y * scaleFactor, value.Z * scaleFactor);
        }

        public static Vector3 operator /(Vector3 value, float divider)
        {
            return value * (1f / divider);
        }

        public static bool operator ==(Vector3 value1, Vector3 value2)
        {
            return value1.X == value2.X && value1.Y == value2.Y && value1.Z == value2.Z;
        }

        public static bool operator !=(Vector3 value1, Vector3 value2)
        {
            return !(value1 == value2);
        }

        public static void Add(ref Vector3 value1, ref Vector3 value2, out Vector3 result)
        {
            result = value1 + value2;
        }

        public static void Subtract(ref Vector3 value1, ref Vector3 value2, out Vector3 result)
        {
            result = value1 - value2;
        }

        public static void Multiply(ref Vector3 value, float scaleFactor, out Vector3 result)
        {
            result = value * scaleFactor;
        }

        public static float Dot(Vector3 vector1, Vector3 vector2)
        {
            return vector1.X * vector2.X + vector1.Y * vector2.Y + vector1.Z * vector2.Z;
        }

        public static void Dot(ref Vector3 vector1, ref Vector3 vector2, out float result)
        {
            result = Dot(vector1, vector2);
        }

        /// <summary>
        /// Only the ref/out form is offered here. XNA also has a Cross that returns the vector.
        /// </summary>
        public static void Cross(ref Vector3 vector1, ref Vector3 vector2, out Vector3 result)
        {
            result = AsXna(SN.Vector3.Cross(AsNumerics(ref vector1), AsNumerics(ref vector2)));
        }

        public static Vector3 Normalize(Vector3 value)
        {
            value.Normalize();
            return value;
        }

        /// <summary>
        /// Only the ref/out form is offered here. XNA also has a Distance that returns the float.
        /// </summary>
        public static void Distance(ref Vector3 value1, ref Vector3 value2, out float result)
        {
            result = SN.Vector3.Distance(AsNumerics(ref value1), AsNumerics(ref value2));
        }

        public static float DistanceSquared(Vector3 value1, Vector3 value2)
        {
            return (value1 - value2).LengthSquared();
        }

        public static void DistanceSquared(ref Vector3 value1, ref Vector3 value2, out float result)
        {
            result = (value1 - value2).LengthSquared();
        }

        /// <summary>
        /// Only the ref/out form is offered here. XNA also has a Lerp that returns the vector.
        /// </summary>
        public static void Lerp(ref Vector3 value1, ref Vector3 value2, float amount, out Vector3 result)
        {
            result = value1 + (value2 - value1) * amount;
        }

        public static void Clamp(ref Vector3 value1, ref Vector3 min, ref Vector3 max, out Vector3 result)
        {
            result = new Vector3(
                MathHelper.Clamp(value1.X, min.X, max.X),
                MathHelper.Clamp(value1.Y, min.Y, max.Y),
                MathHelper.Clamp(value1.Z, min.Z, max.Z));
        }

        public static Vector3 Transform(Vector3 position, Matrix matrix)
        {
            Transform(ref position, ref matrix, out position);
            return position;
        }

        public static void Transform(ref Vector3 position, ref Matrix matrix, out Vector3 result)
        {
            result = AsXna(SN.Vector3.Transform(AsNumerics(ref position), AsNumerics(ref matrix)));
        }

        /// <summary>
        /// Only the ref/out form is offered here. XNA also has a TransformNormal that returns the
        /// vector.
        /// </summary>
        public static void TransformNormal(ref Vector3 normal, ref Matrix matrix, out Vector3 result)
        {
            result = AsXna(SN.Vector3.TransformNormal(AsNumerics(ref normal), AsNumerics(ref matrix)));
        }

        public static void CatmullRom(ref Vector3 value1, ref Vector3 value2, ref Vector3 value3, ref Vector3 value4, float amount, out Vector3 result)
        {
            float squared = amount * amount;
            float cubed = squared * amount;
            result = (value2 * 2f + (value3 - value1) * amount
                + (value1 * 2f - value2 * 5f + value3 * 4f - value4) * squared
                + (value2 * 3f - value1 - value3 * 3f + value4) * cubed) * 0.5f;
        }

        public static void Hermite(ref Vector3 value1, ref Vector3 tangent1, ref Vector3 value2, ref Vector3 tangent2, float amount, out Vector3 result)
        {
            float squared = amount * amount;
            float cubed = squared * amount;
            result = value1 * (2f * cubed - 3f * squared + 1f)
                + value2 * (3f * squared - 2f * cubed)
                + tangent1 * (cubed - 2f * squared + amount)
                + tangent2 * (cubed - squared);
        }
    }
}
