/*
 * Quaternion helpers built on a log and exp pair that map a unit quaternion to a vector of its
 * half-angle times its axis and back. CatmullRom and Pow both work in that log space, blending or
 * scaling the vectors and then taking Exp. CreateFromDirectionToDirection builds the shortest-arc
 * rotation between two vectors.
 */
using System;
using Math = System.Math;
using System.Linq;
using Microsoft.Xna.Framework;

namespace RALRORIO.Framework
{
    public static class QuaternionHelper
    {
        /// <summary>
        /// Calculate Catmull-Rom quaternions.
        /// </summary>
        public static void CatmullRom(ref Quaternion a, ref Quaternion b, ref Quaternion c, ref Quaternion d, float amount, out Quaternion result)
        {
            Quaternion k0, k1, k2, k3;
            Log(ref a, out k0);
            Log(ref b, out k1);
            Log(ref c, out k2);
            Log(ref d, out k3);

            // The Catmull-Rom basis: the weights sum to 1; at amount 0 they are (0,1,0,0) and at 1
            // they are (0,0,1,0), so the curve passes through b and c.
            float weight0 = ((2f - amount) * amount - 1f) * amount * 0.5f;
            float weight1 = ((3f * amount - 5f) * amount * amount + 2f) * 0.5f;
            float weight2 = ((4f - 3f * amount) * amount + 1f) * amount * 0.5f;
            float weight3 = (amount - 1f) * amount * amount * 0.5f;

            Quaternion.Multiply(ref k0, weight0, out k0);
            Quaternion.Multiply(ref k1, weight1, out k1);
            Quaternion.Multiply(ref k2, weight2, out k2);
            Quaternion.Multiply(ref k3, weight3, out k3);

            Quaternion.Add(ref k0, ref k1, out k0);
            Quaternion.Add(ref k2, ref k3, out k2);
            Quaternion.Add(ref k0, ref k2, out k0);

            Exp(ref k0, out result);
        }

        /// <summary>
        /// Calculate logarithm of unit quaternion.
        /// </summary>
        public static void Log(ref Quaternion a, out Quaternion result)
        {
            // For a unit quaternion W = cos θ, so v = θ / sin θ, and the vector part sin θ·axis
            // becomes θ·axis; at |W| = 1 the vector part, zero for a unit input, is returned as
            // is.
            if (Math.Abs(a.W) < 1f)
            {
                float v = (float)Math.Acos(a.W) * MathHelper.Rsqrt(1f - a.W * a.W);
                result = new Quaternion(a.X * v, a.Y * v, a.Z * v, 0f);
            }
            else
            {
                result = new Quaternion(a.X, a.Y, a.Z, 0f);
            }
        }

        /// <summary>
        /// Calculate exponent of unit quaternion.
        /// </summary>
        public static void Exp(ref Quaternion a, out Quaternion result)
        {
            // Squared length first; multiplying by its reciprocal square root turns it into the
            // length θ.
            float angle = a.X * a.X + a.Y * a.Y + a.Z * a.Z;
            if (Math.Abs(angle) > float.Epsilon)
            {
                angle *= MathHelper.Rsqrt(angle);
                float sin = (float)Math.Sin(angle) / angle;
                // A log vector (π/4, 0, 0) gives (sin π/4, 0, 0, cos π/4).
                result = new Quaternion(a.X * sin, a.Y * sin, a.Z * sin, (float)Math.Cos(angle));
            }
            else
            {
                // A zero vector gives the identity rotation.
                result = new Quaternion(a.X, a.Y, a.Z, 1f);
            }
        }

        /// <summary>
        /// Scales the rotation angle by exponent; 0.5 gives half the rotation about the same axis.
        /// </summary>
        public static void Pow(ref Quaternion a, float exponent, out Quaternion result)
        {
            Log(ref a, out result);
            Quaternion.Multiply(ref result, exponent, out result);
            Exp(ref result, out result);
        }

        public static Quaternion Pow(Quaternion a, float exponent)
        {
            Quaternion result;
            Pow(ref a, exponent, out result);
            return result;
        }

        public static Quaternion CreateFromDirectionToDirection(Vector3 from, Vector3 to)
        {
            float dot;
            Vector3.Dot(ref from, ref to, out dot);
            // |from||to| + dot is the unnormalized W of the half-way rotation, and from × to is
            // its vector part.
            float weight = MathHelper.Sqrt(from.LengthSquared() * to.LengthSquared()) + dot;

            Quaternion result;
            if (weight < 0.0001f)
            {
                // Nearly opposite vectors: a 180° turn about an axis perpendicular to from. from
                // (1,0,0) gives (0,1,0,0), a half turn about Y; the second form is chosen when
                // from lies mostly along Z, where the first would be near zero.
                result = Math.Abs(from.X) > Math.Abs(from.Z) ? new Quaternion(-from.Y, from.X, 0f, 0f) : new Quaternion(0f, -from.Z, from.Y, 0f);
            }
            else
            {
                Vector3 axis;
                Vector3.Cross(ref from, ref to, out axis);
                // from (1,0,0) to (0,1,0): axis (0,0,1), weight 1, normalizing to 90° about Z.
                result = new Quaternion(axis.X, axis.Y, axis.Z, weight);
            }
            result.Normalize();
            return result;
        }
    }
}
