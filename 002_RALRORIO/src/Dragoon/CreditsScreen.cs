/*
 * The credits, rolled up from the bottom of the screen until they sit in the middle. Open starts
 * the roll and Close hides the screen, which starts hidden and inactive. Click is raised when the
 * owner player presses Okay (pad A, key Z), read as Dragoon.Input maps it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon
{
    class CreditsScreen : DrawableGameComponent
    {
        const float PixelsPerFrame = 2f;
        static readonly string[] lines = new string[]
        {
            "Dragoon",
            "",
            "Lulie Skylight",
            "Lulie Candlelight",
            "",
            "©2008-2010 RALRORIO",
        };
        readonly Settings settings;
        readonly Input input = new Input();
        CustomSpriteFont font;
        int frame;

        public event EventHandler Click;

        public CreditsScreen(Game game, Settings settings)
            : base(game)
        {
            this.settings = settings;
            this.Enabled = false;
            this.Visible = false;
        }

        /// <summary>
        /// Reads the input once, so a button already held does not count as pressed.
        /// </summary>
        public void Open()
        {
            this.frame = 0;
            ReadInput();
            this.Enabled = true;
            this.Visible = true;
        }

        public void Close()
        {
            this.Enabled = false;
            this.Visible = false;
        }

        protected override void LoadContent()
        {
            this.font = new CustomSpriteFont(this.Game.Content.Load<Texture2D>("BrushFont"));
            base.LoadContent();
        }

        void ReadInput()
        {
            this.input.Player = this.settings.OwnerPlayer.Value;
            this.input.Update();
        }

        public override void Update(GameTime gameTime)
        {
            this.frame++;
            ReadInput();
            if ((this.input.State.Current & ~this.input.State.Previous & InputButtons.Okay) != 0 && this.Click != null)
            {
                this.Click(this, EventArgs.Empty);
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            float scale = 0.75f * this.GraphicsDevice.Viewport.Width / 1280f;
            float step = this.font.MeasureString("", scale).Y * 1.25f;
            float height = this.GraphicsDevice.Viewport.Height;
            Vector2 position = new Vector2(this.GraphicsDevice.Viewport.Width * 0.5f, Math.Max(height - this.frame * PixelsPerFrame, (height - step * lines.Length) * 0.5f));
            foreach (string line in lines)
            {
                Vector2 size = this.font.MeasureString(line, scale);
                this.font.DrawString(line, new Vector2(position.X - size.X * 0.5f, position.Y), Color.White, scale);
                position.Y += step;
            }
            base.Draw(gameTime);
        }
    }
}
