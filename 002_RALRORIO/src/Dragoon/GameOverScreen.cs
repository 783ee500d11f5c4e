/*
 * "GAME OVER" in the middle of the screen, faded by a Transit kept between 0 and 1 that Velocity
 * drives.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon
{
    /// <summary>
    /// Each frame, Update steps the fade. Draw works only while the amount is above zero: it sizes
    /// the text to the viewport width, centres it and uses the amount as its alpha, so the sign of
    /// Velocity decides whether the words fade in or out.
    /// </summary>
    class GameOverScreen : DrawableGameComponent
    {
        const string Text = "GAME OVER";
        readonly Transit transit = new Transit() { InternalMin = 0f, InternalMax = 1f };
        CustomSpriteFont font;

        public GameOverScreen(Game game, Settings settings) : base(game) { }

        public float Velocity { set { this.transit.Velocity = value; } }

        protected override void LoadContent()
        {
            this.font = new CustomSpriteFont(this.Game.Content.Load<Texture2D>("BrushFont"));
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            this.transit.Update();
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // At amount zero nothing is drawn.
            if (this.transit.Amount > 0f)
            {
                // The text is 1.5 times font size on a 1280-pixel-wide viewport and scales with
                // the width; at 640 wide it is 0.75.
                float scale = 1.5f * this.GraphicsDevice.Viewport.Width / 1280f;
                Vector2 position = Helper.GetSize(this.GraphicsDevice.Viewport) * 0.5f - this.font.MeasureString(Text, scale) * 0.5f;
                this.font.DrawString(Text, position, new Color(Color.White, this.transit.Amount), scale);
            }
            base.Draw(gameTime);
        }
    }
}
