// Stand-in for XNA Framework 3.1: the graphics device manager, which makes the device when the game runs.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public interface IGraphicsDeviceManager
    {
        void CreateDevice();
    }

    public class GraphicsDeviceManager : IGraphicsDeviceManager, IGraphicsDeviceService
    {
        public GraphicsDeviceManager(Game game)
        {
            // 1280 by 720 here, where XNA defaults to 800 by 600.
            this.PreferredBackBufferWidth = 1280;
            this.PreferredBackBufferHeight = 720;
            game.Services.AddService(typeof(IGraphicsDeviceManager), this);
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public GraphicsDevice GraphicsDevice { get; private set; }

        public bool SynchronizeWithVerticalRetrace { get; set; }

        public ShaderProfile MinimumVertexShaderProfile { get; set; }

        public ShaderProfile MinimumPixelShaderProfile { get; set; }

        public int PreferredBackBufferWidth { get; set; }

        public int PreferredBackBufferHeight { get; set; }

        public bool PreferMultiSampling { get; set; }

        void IGraphicsDeviceManager.CreateDevice()
        {
            // The other settings are stored but not used for the device.
            this.GraphicsDevice = new GraphicsDevice(this.PreferredBackBufferWidth, this.PreferredBackBufferHeight);
        }
    }
}
