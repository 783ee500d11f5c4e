// Stand-in for XNA Framework 3.1: Quaternion (16 bytes, as System.Numerics.Quaternion).
using System.Runtime.InteropServices;
using static Microsoft.Xna.Framework.NumericsBridge;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only these members are offered here. XNA's Quaternion also has Length, Conjugate, Inverse,
    /// Concatenate, Lerp, division, unary negation and equality operators.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.W = w;
        }

        public static Quaternion Identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        public float LengthSquared()
        {
            return this.X * this.X + this.Y * this.Y + this.Z * this.Z + this.W * this.W;
        }

        public void Normalize()
        {
            this = AsXna(SN.Quaternion.Normalize(AsNumerics(ref this)));
        }

        public static Quaternion operator +(Quaternion quaternion1, Quaternion quaternion2)
        {
            return new Quaternion(quaternion1.X + quaternion2.X, quaternion1.Y + quaternion2.Y, quaternion1.Z + quaternion2.Z, quaternion1.W + quaternion2.W);
        }

        public static Quaternion operator -(Quaternion quaternion1, Quaternion quaternion2)
        {
            return new Quaternion(quaternion1.X - quaternion2.X, quaternion1.Y - quaternion2.Y, quaternion1.Z - quaternion2.Z, quaternion1.W - quaternion2.W);
        }

        public static Quaternion operator *(Quaternion quaternion, float scaleFactor)
        {
            return new Quaternion(quaternion.X * scaleFactor, quaternion.Y * scaleFactor, quaternion.Z * scaleFactor, quaternion.W * scaleFactor);
        }

        public static Quaternion operator *(Quaternion quaternion1, Quaternion quaternion2)
        {
            return AsXna(SN.Quaternion.Multiply(AsNumerics(ref quaternion1), AsNumerics(ref quaternion2)));
        }

        public static void Add(ref Quaternion quaternion1, ref Quaternion quaternion2, out Quaternion result)
        {
            result = quaternion1 + quaternion2;
        }

        public static void Subtract(ref Quaternion quaternion1, ref Quaternion quaternion2, out Quaternion result)
        {
            result = quaternion1 - quaternion2;
        }

        public static void Multiply(ref Quaternion quaternion, float scaleFactor, out Quaternion result)
        {
            result = quaternion * scaleFactor;
        }

        public static void Multiply(ref Quaternion quaternion1, ref Quaternion quaternion2, out Quaternion result)
        {
            result = quaternion1 * quaternion2;
        }

        public static void Negate(ref Quaternion quaternion, out Quaternion result)
        {
            result = new Quaternion(-quaternion.X, -quaternion.Y, -quaternion.Z, -quaternion.W);
        }

        public static void Dot(ref Quaternion quaternion1, ref Quaternion quaternion2, out float result)
        {
            result = quaternion1.X * quaternion2.X + quaternion1.Y * quaternion2.Y + quaternion1.Z * quaternion2.Z + quaternion1.W * quaternion2.W;
        }

        public static void Slerp(ref Quaternion quaternion1, ref Quaternion quaternion2, float amount, out Quaternion result)
        {
            result = AsXna(SN.Quaternion.Slerp(AsNumerics(ref quaternion1), AsNumerics(ref quaternion2), amount));
        }

        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle)
        {
            return AsXna(SN.Quaternion.CreateFromAxisAngle(AsNumerics(ref axis), angle));
        }

        public static void CreateFromAxisAngle(ref Vector3 axis, float angle, out Quaternion result)
        {
            result = CreateFromAxisAngle(axis, angle);
        }

        public static void CreateFromRotationMatrix(ref Matrix matrix, out Quaternion result)
        {
            result = AsXna(SN.Quaternion.CreateFromRotationMatrix(AsNumerics(ref matrix)));
        }

        public static Quaternion CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            return AsXna(SN.Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll));
        }
    }
}
