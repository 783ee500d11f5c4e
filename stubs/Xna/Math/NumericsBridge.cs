// Stand-in for XNA Framework 3.1: the math types share System.Numerics' layout and conventions, so work is handed on to it.
using System.Runtime.CompilerServices;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// These methods reinterpret the bits with Unsafe.As instead of converting fields, so the ref
    /// overloads let System.Numerics read and write the XNA value in place.
    /// </summary>
    internal static class NumericsBridge
    {
        public static ref SN.Vector2 AsNumerics(ref Vector2 value)
        {
            return ref Unsafe.As<Vector2, SN.Vector2>(ref value);
        }

        public static ref SN.Vector3 AsNumerics(ref Vector3 value)
        {
            return ref Unsafe.As<Vector3, SN.Vector3>(ref value);
        }

        public static ref SN.Quaternion AsNumerics(ref Quaternion value)
        {
            return ref Unsafe.As<Quaternion, SN.Quaternion>(ref value);
        }

        public static ref SN.Matrix4x4 AsNumerics(ref Matrix value)
        {
            return ref Unsafe.As<Matrix, SN.Matrix4x4>(ref value);
        }

        public static Vector2 AsXna(SN.Vector2 value)
        {
            return Unsafe.As<SN.Vector2, Vector2>(ref value);
        }

        public static Vector3 AsXna(SN.Vector3 value)
        {
            return Unsafe.As<SN.Vector3, Vector3>(ref value);
        }

        public static Quaternion AsXna(SN.Quaternion value)
        {
            return Unsafe.As<SN.Quaternion, Quaternion>(ref value);
        }

        public static Matrix AsXna(SN.Matrix4x4 value)
        {
            return Unsafe.As<SN.Matrix4x4, Matrix>(ref value);
        }
    }
}
