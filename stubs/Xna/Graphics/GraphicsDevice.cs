// Stand-in for XNA Framework 3.1: a graphics device that keeps the state it is given and draws nothing.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public class GraphicsDevice
    {
        private readonly RenderTarget[] renderTargets = new RenderTarget[4];

        internal GraphicsDevice(int backBufferWidth, int backBufferHeight)
        {
            this.PresentationParameters = new PresentationParameters { BackBufferWidth = backBufferWidth, BackBufferHeight = backBufferHeight };
            this.Viewport = new Viewport { X = 0, Y = 0, Width = backBufferWidth, Height = backBufferHeight, MinDepth = 0, MaxDepth = 1 };
            this.RenderState = new RenderState();
            this.SamplerStates = new SamplerStateCollection();
            this.Textures = new TextureCollection();
            this.Vertices = new VertexStreamCollection();
            this.DepthStencilBuffer = new DepthStencilBuffer(this, backBufferWidth, backBufferHeight, DepthFormat.Depth24, MultiSampleType.None, 0);
        }

        /// <summary>
        /// Neither event is ever raised in this stub, whereas XNA raises them when the device is
        /// lost and reset.
        /// </summary>
        public event EventHandler DeviceReset;

        public event EventHandler DeviceLost;

        public PresentationParameters PresentationParameters { get; private set; }

        public Viewport Viewport { get; set; }

        public RenderState RenderState { get; private set; }

        public SamplerStateCollection SamplerStates { get; private set; }

        public TextureCollection Textures { get; private set; }

        public VertexStreamCollection Vertices { get; private set; }

        public VertexDeclaration VertexDeclaration { get; set; }

        public IndexBuffer Indices { get; set; }

        public DepthStencilBuffer DepthStencilBuffer { get; set; }

        /// <summary>
        /// Clearing, drawing and presenting below do nothing here; XNA renders to the current
        /// target.
        /// </summary>
        public void Clear(Color color)
        {
        }

        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, int[] indexData, int indexOffset, int primitiveCount) where T : struct
        {
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
        }

        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            this.renderTargets[renderTargetIndex] = renderTarget;
        }

        public RenderTarget GetRenderTarget(int renderTargetIndex)
        {
            return this.renderTargets[renderTargetIndex];
        }

        /// <summary>
        /// Copies nothing here; XNA copies the back buffer into resolveTarget.
        /// </summary>
        public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
        {
        }

        /// <summary>
        /// Has no effect here; XNA changes the display's gamma.
        /// </summary>
        public void SetGammaRamp(bool calibrate, GammaRamp ramp)
        {
        }

        public void Present()
        {
        }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }

        public int BackBufferHeight { get; set; }

        public SurfaceFormat BackBufferFormat { get; set; }

        public MultiSampleType MultiSampleType { get; set; }

        public int MultiSampleQuality { get; set; }
    }

    public struct Viewport
    {
        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public float MinDepth { get; set; }

        public float MaxDepth { get; set; }

        public float AspectRatio
        {
            get { return this.Height == 0 ? 0 : (float)this.Width / this.Height; }
        }

        public Rectangle TitleSafeArea
        {
            get { return new Rectangle(this.X, this.Y, this.Width, this.Height); }
        }
    }

    public class RenderState
    {
        public bool AlphaBlendEnable { get; set; }

        public bool AlphaTestEnable { get; set; }

        public CompareFunction AlphaFunction { get; set; }

        public CullMode CullMode { get; set; } = CullMode.CullCounterClockwiseFace;

        public bool DepthBufferEnable { get; set; } = true;

        public bool DepthBufferWriteEnable { get; set; } = true;

        public Blend SourceBlend { get; set; } = Blend.One;

        public Blend DestinationBlend { get; set; }

        public float PointSize { get; set; } = 1;
    }

    public class SamplerState
    {
        public TextureAddressMode AddressU { get; set; }

        public TextureAddressMode AddressV { get; set; }
    }

    public sealed class SamplerStateCollection
    {
        private readonly SamplerState[] states = new SamplerState[16];

        internal SamplerStateCollection()
        {
            for (int i = 0; i < this.states.Length; i++)
            {
                this.states[i] = new SamplerState();
            }
        }

        public SamplerState this[int index]
        {
            get { return this.states[index]; }
        }
    }

    public sealed class TextureCollection
    {
        private readonly Texture[] textures = new Texture[16];

        internal TextureCollection()
        {
        }

        public Texture this[int index]
        {
            get { return this.textures[index]; }
            set { this.textures[index] = value; }
        }
    }

    public sealed class VertexStream
    {
        internal VertexStream()
        {
        }

        /// <summary>
        /// Binds nothing here; XNA sets this stream's vertex buffer.
        /// </summary>
        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
        }
    }

    public sealed class VertexStreamCollection
    {
        private readonly VertexStream[] streams = new VertexStream[16];

        internal VertexStreamCollection()
        {
            for (int i = 0; i < this.streams.Length; i++)
            {
                this.streams[i] = new VertexStream();
            }
        }

        public VertexStream this[int index]
        {
            get { return this.streams[index]; }
        }
    }

    public sealed class GammaRamp
    {
        /// <summary>
        /// The ramp's setters ignore their arrays here; XNA stores the channel values.
        /// </summary>
        public void SetRed(short[] value)
        {
        }

        public void SetGreen(short[] value)
        {
        }

        public void SetBlue(short[] value)
        {
        }
    }
}
