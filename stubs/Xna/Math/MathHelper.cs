// Stand-in for XNA Framework 3.1: MathHelper.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only these members are offered here. XNA's MathHelper also has Lerp, Min, Distance, Hermite,
    /// CatmullRom, Barycentric, ToDegrees and constants such as E.
    /// </summary>
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float PiOver2 = (float)(Math.PI / 2);
        public const float PiOver4 = (float)(Math.PI / 4);
        public const float TwoPi = (float)(Math.PI * 2);

        public static float ToRadians(float degrees)
        {
            return degrees * (Pi / 180f);
        }

        public static float Clamp(float value, float min, float max)
        {
            value = value > max ? max : value;
            return value < min ? min : value;
        }

        public static float Max(float value1, float value2)
        {
            return Math.Max(value1, value2);
        }

        public static float SmoothStep(float value1, float value2, float amount)
        {
            float t = Clamp(amount, 0f, 1f);
            return value1 + (value2 - value1) * (t * t * (3f - 2f * t));
        }

        public static float WrapAngle(float angle)
        {
            angle = (float)Math.IEEERemainder(angle, TwoPi);
            if (angle <= -Pi)
            {
                angle += TwoPi;
            }
            else if (angle > Pi)
            {
                angle -= TwoPi;
            }
            return angle;
        }
    }
}
