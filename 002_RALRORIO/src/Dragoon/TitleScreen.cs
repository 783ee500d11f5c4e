/*
 * Draws the "Dragoon" picture over the whole screen, faded by a Transit kept between 0 and 1: each
 * Update adds Velocity to the amount, and the picture is drawn with that amount as its alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon
{
    class TitleScreen : DrawableGameComponent
    {
        readonly Transit transit = new Transit() { InternalMin = 0f, InternalMax = 1f };
        SpriteBatch spriteBatch;
        Texture2D texture;

        public TitleScreen(Game game) : base(game) { }

        public float Velocity { set { this.transit.Velocity = value; } }

        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(this.GraphicsDevice);
            this.texture = this.Game.Content.Load<Texture2D>("Dragoon");
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            this.transit.Update();
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (this.transit.Amount > 0f)
            {
                Viewport viewport = this.GraphicsDevice.Viewport;
                this.spriteBatch.Begin();
                this.spriteBatch.Draw(this.texture, new Rectangle(0, 0, viewport.Width, viewport.Height), new Color(Color.White, this.transit.Amount));
                this.spriteBatch.End();
            }
            base.Draw(gameTime);
        }
    }
}
