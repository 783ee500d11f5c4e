// Stand-in for XNA Framework 3.1: the packed vertex formats Byte4 and HalfVector2 (4 bytes each).
using System;

namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    /// <summary>
    /// Only a constructor is offered here. XNA's Byte4 also exposes PackedValue and ToVector4.
    /// </summary>
    public struct Byte4
    {
        private uint packedValue;

        public Byte4(float x, float y, float z, float w)
        {
            this.packedValue = Pack(x) | Pack(y) << 8 | Pack(z) << 16 | Pack(w) << 24;
        }

        private static uint Pack(float value)
        {
            return (uint)Math.Round(MathHelper.Clamp(value, 0f, 255f));
        }
    }

    public struct HalfVector2
    {
        private uint packedValue;

        public HalfVector2(float x, float y)
        {
            this.packedValue = BitConverter.HalfToUInt16Bits((Half)x) | (uint)BitConverter.HalfToUInt16Bits((Half)y) << 16;
        }
    }
}
