/*
 * Holds drawing resources shared by debug tools: its own content manager, a sprite batch, a font
 * and a 1×1 white texture. It registers itself as a game service on construction, so other code
 * can fetch it from Game.Services. It stays disabled and invisible, so the game loop never updates
 * or draws it; only LoadContent does work.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DebugSample
{
    public class DebugManager : DrawableGameComponent
    {
        public ContentManager Content
        {
            get;
            private set;
        }

        public SpriteBatch SpriteBatch
        {
            get;
            private set;
        }

        public Texture2D WhiteTexture
        {
            get;
            private set;
        }

        public SpriteFont DebugFont
        {
            get;
            private set;
        }

        public DebugManager(Game game)
            : base(game)
        {
            // The service container accepts one service per type, so creating a second
            // DebugManager for the same game throws.
            game.Services.AddService(typeof(DebugManager), this);
            Content = new ContentManager(game.Services);
            Content.RootDirectory = "Content";
            Enabled = false;
            Visible = false;
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            DebugFont = Content.Load<SpriteFont>("default");
            WhiteTexture = new Texture2D(GraphicsDevice, 1, 1);
            Color[] colors = new Color[] { Color.White };
            WhiteTexture.SetData<Color>(colors);
            base.LoadContent();
        }
    }
}
