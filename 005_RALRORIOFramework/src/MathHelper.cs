/*
 * Single-precision wrappers over System.Math that cast each double result to float, plus a few
 * small numeric helpers. Inside this namespace the name MathHelper resolves to this class ahead of
 * the XNA one, which is why other code spells out the XNA class when it needs Clamp.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Xna.Framework;

namespace RALRORIO.Framework
{
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        /// <summary>
        /// Computed in float, so it is 2 times the rounded float Pi.
        /// </summary>
        public const float TwoPi = Pi * 2f;
        public const float E = (float)Math.E;

        public static void Swap<T>(ref T a, ref T b)
        {
            var z = a;
            a = b;
            b = z;
        }

        /// <summary>
        /// Zero gives positive infinity, a negative input NaN.
        /// </summary>
        public static float Rsqrt(float x)
        {
            return 1 / Sqrt(x);
        }

        /// <summary>
        /// Float division, so 0 yields infinity rather than throwing.
        /// </summary>
        public static float Rcp(float x)
        {
            return 1 / x;
        }

        /// <summary>
        /// The three weights sum to 1; amountAB = 1 with amountAC = 0 returns b, and both zero
        /// return a.
        /// </summary>
        public static float Barycentric(float a, float b, float c, float amountAB, float amountAC)
        {
            return (1f - amountAB - amountAC) * a + amountAB * b + amountAC * c;
        }

        /// <summary>
        /// NextDouble is below 1, but the cast to float can round values just under 1 up to 1.0f.
        /// </summary>
        public static float NextSingle(this System.Random random)
        {
            return (float)random.NextDouble();
        }

        public static float Sin(float r)
        {
            return (float)Math.Sin(r);
        }

        public static float Sinh(float r)
        {
            return (float)Math.Sinh(r);
        }

        public static float Cos(float r)
        {
            return (float)Math.Cos(r);
        }

        public static float Cosh(float r)
        {
            return (float)Math.Cosh(r);
        }

        public static float Tan(float r)
        {
            return (float)Math.Tan(r);
        }

        public static float Tanh(float r)
        {
            return (float)Math.Tanh(r);
        }

        public static float Asin(float r)
        {
            return (float)Math.Asin(r);
        }

        public static float Acos(float r)
        {
            return (float)Math.Acos(r);
        }

        public static float Atan(float r)
        {
            return (float)Math.Atan(r);
        }

        public static float Atan2(float y, float x)
        {
            return (float)Math.Atan2(y, x);
        }

        public static float Floor(float r)
        {
            return (float)Math.Floor(r);
        }

        public static float Ceiling(float r)
        {
            return (float)Math.Ceiling(r);
        }

        /// <summary>
        /// Math.Round rounds halves to even by default: 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static float Round(float r)
        {
            return (float)Math.Round(r);
        }

        public static float Exp(float r)
        {
            return (float)Math.Exp(r);
        }

        /// <summary>
        /// Natural logarithm; use Log10 for base 10.
        /// </summary>
        public static float Log(float r)
        {
            return (float)Math.Log(r);
        }

        public static float Log10(float r)
        {
            return (float)Math.Log10(r);
        }

        public static float Pow(float x, float y)
        {
            return (float)Math.Pow(x, y);
        }

        public static float Sqrt(float x)
        {
            return (float)Math.Sqrt(x);
        }
    }
}
