// Stand-in for XNA Framework 3.1: textures, render targets and depth buffers that have a size and no pixels.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class GraphicsResource : IDisposable
    {
        protected GraphicsResource(GraphicsDevice graphicsDevice)
        {
            this.GraphicsDevice = graphicsDevice;
        }

        public GraphicsDevice GraphicsDevice { get; private set; }

        /// <summary>
        /// Releases nothing in this stub; XNA frees the resource and marks it disposed.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

    public abstract class Texture : GraphicsResource
    {
        protected Texture(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
            : base(graphicsDevice)
        {
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Levels, usage and format are dropped here; only the size is kept.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
            : this(graphicsDevice, width, height)
        {
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// Stores no pixels here; XNA copies the array into the texture.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct
        {
        }
    }

    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height)
        {
        }
    }

    public abstract class RenderTarget : GraphicsResource
    {
        protected RenderTarget(GraphicsDevice graphicsDevice, int width, int height, MultiSampleType multiSampleType, int multiSampleQuality)
            : base(graphicsDevice)
        {
            this.Width = width;
            this.Height = height;
            this.MultiSampleType = multiSampleType;
            this.MultiSampleQuality = multiSampleQuality;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public MultiSampleType MultiSampleType { get; private set; }

        public int MultiSampleQuality { get; private set; }
    }

    public class RenderTarget2D : RenderTarget
    {
        private readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, RenderTargetUsage usage)
            : this(graphicsDevice, width, height, numberLevels, format, MultiSampleType.None, 0, usage)
        {
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
            : this(graphicsDevice, width, height, numberLevels, format, multiSampleType, multiSampleQuality, RenderTargetUsage.PreserveContents)
        {
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality, RenderTargetUsage usage)
            : base(graphicsDevice, width, height, multiSampleType, multiSampleQuality)
        {
            // GetTexture gives one fixed blank texture of the target's size; in XNA it holds what
            // was rendered.
            this.texture = new Texture2D(graphicsDevice, width, height);
        }

        public Texture2D GetTexture()
        {
            return this.texture;
        }
    }

    public class DepthStencilBuffer : GraphicsResource
    {
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
            : base(graphicsDevice)
        {
        }
    }
}
