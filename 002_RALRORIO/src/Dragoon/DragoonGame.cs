/*
 * Boots the game: the constructor sets up a 1280x720 back buffer with a shader model 3.0 minimum,
 * no vsync and no multisampling, then registers the Startup component, a debug manager and a time
 * ruler. Each Update and Draw is wrapped in named ruler marks, another mark spans BeginDraw to
 * EndDraw, and the ruler's frame is closed and restarted after every present.
 */
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon
{
    public class DragoonGame : Game
    {
        public const int PreferredBackBufferWidth = 1280;
        public const int PreferredBackBufferHeight = 720;
        public const bool PreferMultiSampling = false;

        readonly GraphicsDeviceManager graphics;
        DebugSample.DebugManager debugManager;
        DebugSample.TimeRuler timeRuler;

        public DragoonGame()
        {
            this.Content.RootDirectory = "Content";
            // With vertical retrace sync off, presenting does not wait for the display refresh, so
            // the frame rate is not capped by it.
            this.graphics = new GraphicsDeviceManager(this)
            {
                SynchronizeWithVerticalRetrace = false,
                MinimumVertexShaderProfile = ShaderProfile.VS_3_0,
                MinimumPixelShaderProfile = ShaderProfile.PS_3_0,
                PreferredBackBufferWidth = DragoonGame.PreferredBackBufferWidth,
                PreferredBackBufferHeight = DragoonGame.PreferredBackBufferHeight,
                PreferMultiSampling = DragoonGame.PreferMultiSampling,
            };
            this.Components.Add(new Startup(this));
            this.Components.Add(debugManager = new DebugSample.DebugManager(this));
            this.Components.Add(timeRuler = new DebugSample.TimeRuler(this));
            InitializeDebug();
        }

        /// <summary>
        /// When TRACE is undefined, the compiler removes the constructor's call, so none of these
        /// settings apply.
        /// </summary>
        [Conditional("TRACE")]
        void InitializeDebug()
        {
            timeRuler.Visible = true;
            timeRuler.ShowLog = true;
            timeRuler.DrawOrder = 4096;
            Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = true;
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            this.timeRuler.BeginMark("Game", Color.Black);
            base.Update(gameTime);
            this.timeRuler.EndMark("Game");
        }

        protected override void Draw(GameTime gameTime)
        {
            this.timeRuler.BeginMark("Ruler", Color.Black);
            base.Draw(gameTime);
            this.timeRuler.EndMark("Ruler");
        }

        protected override bool BeginDraw()
        {
            this.timeRuler.BeginMark("VSync", Color.Blue);
            return base.BeginDraw();
        }

        protected override void EndDraw()
        {
            // The mark opened in BeginDraw closes before base.EndDraw presents. MarkFrame must
            // come before StartFrame so the finished frame is recorded before the next one opens.
            this.timeRuler.EndMark("VSync");
            base.EndDraw();
            this.timeRuler.MarkFrame();
            this.timeRuler.StartFrame();
        }
    }
}
