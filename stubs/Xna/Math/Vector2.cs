// Stand-in for XNA Framework 3.1: Vector2 (8 bytes, as System.Numerics.Vector2).
using System.Runtime.InteropServices;
using static Microsoft.Xna.Framework.NumericsBridge;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only these members are offered here. XNA's Vector2 also has Length, Normalize, Dot,
    /// Distance, UnitX, UnitY and equality operators, so == on two values does not compile against
    /// this stub.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            this.X = x;
            this.Y = y;
        }

        public Vector2(float value)
        {
            this.X = value;
            this.Y = value;
        }

        public static Vector2 Zero
        {
            get { return new Vector2(0f); }
        }

        public static Vector2 One
        {
            get { return new Vector2(1f); }
        }

        public static Vector2 operator +(Vector2 value1, Vector2 value2)
        {
            return new Vector2(value1.X + value2.X, value1.Y + value2.Y);
        }

        public static Vector2 operator -(Vector2 value1, Vector2 value2)
        {
            return new Vector2(value1.X - value2.X, value1.Y - value2.Y);
        }

        public static Vector2 operator -(Vector2 value)
        {
            return new Vector2(-value.X, -value.Y);
        }

        public static Vector2 operator *(Vector2 value1, Vector2 value2)
        {
            return new Vector2(value1.X * value2.X, value1.Y * value2.Y);
        }

        public static Vector2 operator *(Vector2 value, float scaleFactor)
        {
            return new Vector2(value.X * scaleFactor, value.Y * scaleFactor);
        }

        public static Vector2 operator /(Vector2 value, float divider)
        {
            return value * (1f / divider);
        }

        public static void Add(ref Vector2 value1, ref Vector2 value2, out Vector2 result)
        {
            result = value1 + value2;
        }

        public static void Subtract(ref Vector2 value1, ref Vector2 value2, out Vector2 result)
        {
            result = value1 - value2;
        }

        public static void Multiply(ref Vector2 value, float scaleFactor, out Vector2 result)
        {
            result = value * scaleFactor;
        }

        public static void Multiply(ref Vector2 value1, ref Vector2 value2, out Vector2 result)
        {
            result = value1 * value2;
        }

        public static float DistanceSquared(Vector2 value1, Vector2 value2)
        {
            return SN.Vector2.DistanceSquared(AsNumerics(ref value1), AsNumerics(ref value2));
        }

        public static Vector2 Lerp(Vector2 value1, Vector2 value2, float amount)
        {
            return value1 + (value2 - value1) * amount;
        }

        public static Vector2 Transform(Vector2 position, Matrix matrix)
        {
            Transform(ref position, ref matrix, out position);
            return position;
        }

        public static void Transform(ref Vector2 position, ref Matrix matrix, out Vector2 result)
        {
            result = AsXna(SN.Vector2.Transform(AsNumerics(ref position), AsNumerics(ref matrix)));
        }

        /// <summary>
        /// Only the ref/out form is offered here. XNA also has a CatmullRom that returns the
        /// vector.
        /// </summary>
        public static void CatmullRom(ref Vector2 value1, ref Vector2 value2, ref Vector2 value3, ref Vector2 value4, float amount, out Vector2 result)
        {
            float squared = amount * amount;
            float cubed = squared * amount;
            result = (value2 * 2f + (value3 - value1) * amount
                + (value1 * 2f - value2 * 5f + value3 * 4f - value4) * squared
                + (value2 * 3f - value1 - value3 * 3f + value4) * cubed) * 0.5f;
        }
    }
}
