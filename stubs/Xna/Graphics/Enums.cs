// Stand-in for XNA Framework 3.1: the graphics enumerations the game uses.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat { Color, Single, HalfVector2, HalfVector4 }

    public enum DepthFormat { Depth24 }

    public enum MultiSampleType { None }

    public enum RenderTargetUsage { PreserveContents, PlatformContents }

    public enum TextureUsage { None }

    public enum BufferUsage { WriteOnly }

    public enum SetDataOptions { None, Discard, NoOverwrite }

    public enum PrimitiveType { PointList, LineList, TriangleList, TriangleStrip }

    [Flags]
    public enum ClearOptions { Target = 1, DepthBuffer = 2 }

    public enum SpriteBlendMode { None, AlphaBlend, Additive }

    public enum SpriteSortMode { Deferred, Immediate, Texture }

    public enum SaveStateMode { None, SaveState }

    /// <summary>
    /// XNA's SpriteEffects also has FlipVertically; this stub defines only None and
    /// FlipHorizontally.
    /// </summary>
    [Flags]
    public enum SpriteEffects { None = 0, FlipHorizontally = 1 }

    public enum ShaderProfile { VS_3_0, PS_3_0 }

    public enum VertexElementFormat { Single, Vector2, Vector3, Color, Byte4, HalfVector2 }

    public enum VertexElementMethod { Default }

    public enum VertexElementUsage { Position, BlendWeight, BlendIndices, Normal, TextureCoordinate, Tangent, Binormal, Color }

    public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }

    public enum Blend { Zero, One, SourceAlpha, InverseSourceAlpha }

    public enum CompareFunction { Always, Greater }

    public enum TextureAddressMode { Wrap }
}
