// Stand-in for XNA Framework 3.1: Color, 4 bytes packed as ARGB (in Graphics, as in 3.1).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Only construction and these named colours are offered here. XNA's Color also exposes R, G,
    /// B, A, PackedValue, ToVector4 and equality.
    /// </summary>
    public struct Color
    {
        private uint packedValue;

        public Color(byte r, byte g, byte b, byte a)
        {
            this.packedValue = (uint)(a << 24 | r << 16 | g << 8 | b);
        }

        public Color(byte r, byte g, byte b)
            : this(r, g, b, 255)
        {
        }

        public Color(Color rgb, float a)
        {
            this.packedValue = rgb.packedValue & 0x00FFFFFFu | (uint)ToByte(a) << 24;
        }

        public Color(Vector4 vector)
            : this(ToByte(vector.X), ToByte(vector.Y), ToByte(vector.Z), ToByte(vector.W))
        {
        }

        private static byte ToByte(float value)
        {
            return (byte)Math.Round(MathHelper.Clamp(value, 0f, 1f) * 255f);
        }

        public static Color TransparentBlack
        {
            get { return new Color(0, 0, 0, 0); }
        }

        public static Color White
        {
            get { return new Color(255, 255, 255); }
        }

        public static Color Black
        {
            get { return new Color(0, 0, 0); }
        }

        public static Color Red
        {
            get { return new Color(255, 0, 0); }
        }

        public static Color Green
        {
            get { return new Color(0, 128, 0); }
        }

        public static Color Blue
        {
            get { return new Color(0, 0, 255); }
        }

        public static Color DarkBlue
        {
            get { return new Color(0, 0, 139); }
        }

        public static Color SkyBlue
        {
            get { return new Color(135, 206, 235); }
        }

        public static Color CornflowerBlue
        {
            get { return new Color(100, 149, 237); }
        }

        public static Color Orange
        {
            get { return new Color(255, 165, 0); }
        }
    }
}
