/*
 * Converts a dual quaternion, whose Real part carries rotation and whose Dual part carries
 * translation, into a rigid transform in XNA's row-vector layout, with translation in the fourth
 * row. Entries are built scaled by n, the squared length of Real, and the whole matrix is then
 * multiplied by 1/n, so the bottom-right entry comes out as 1.
 */
using Microsoft.Xna.Framework;

namespace RALRORIO.Framework
{
    public static class MatrixHelper
    {
        /// <summary>
        /// Writes the matrix to the out parameter and also returns it.
        /// </summary>
        public static Matrix CreateFromDualQuaternion(ref DualQuaternion value, out Matrix result)
        {
            // A zero-length Real part makes num infinite.
            float n = value.Real.LengthSquared();
            float num = 1f / n;

            float a = value.Real.W;
            float b = value.Real.X;
            float c = value.Real.Y;
            float d = value.Real.Z;

            // Doubled components let each product below carry its factor of 2 in one multiply.
            float a2 = a + a;
            float b2 = b + b;
            float c2 = c + c;
            float d2 = d + d;

            float bb = b * b2;
            float cc = c * c2;
            float dd = d * d2;

            float ab = a * b2;
            float ac = a * c2;
            float ad = a * d2;

            float bc = b * c2;
            float bd = b * d2;
            float cd = c * d2;

            float q0 = value.Dual.W;
            float q1 = value.Dual.X;
            float q2 = value.Dual.Y;
            float q3 = value.Dual.Z;

            result = new Matrix();
            // For a unit Real part n is 1 and this is the usual quaternion rotation block, e.g.
            // M11 = 1 - 2(y² + z²).
            result.M11 = n - cc - dd;
            result.M12 = bc + ad;
            result.M13 = bd - ac;

            result.M21 = bc - ad;
            result.M22 = n - bb - dd;
            result.M23 = cd + ab;

            result.M31 = bd + ac;
            result.M32 = cd - ab;
            result.M33 = n - bb - cc;

            // The translation is the vector part of 2 · Dual · conjugate(Real); M41 expands its X
            // component.
            result.M41 = -q0 * b2 + a2 * q1 - q2 * d2 + c2 * q3;
            result.M42 = -q0 * c2 + q1 * d2 - b2 * q3 + a2 * q2;
            result.M43 = -q0 * d2 + b2 * q2 + a2 * q3 - q1 * c2;

            result.M14 = 0.0f;
            result.M24 = 0.0f;
            result.M34 = 0.0f;
            // Becomes 1 after the scale by 1/n.
            result.M44 = n;

            Matrix.Multiply(ref result, num, out result);

            return result;
        }
    }
}
