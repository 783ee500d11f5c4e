/*
 * A stone slab over the whole screen that slides up as it opens. Its Transit amount, kept between
 * 0 and 1, starts at 0 (closed, covering the screen); Velocity is added each Update, and at 1 the
 * slab has left the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon
{
    class Curtain : DrawableGameComponent
    {
        readonly Transit transit = new Transit() { InternalMin = 0f, InternalMax = 1f };
        readonly Color color = new Color(48, 48, 48);
        SpriteBatch spriteBatch;
        Texture2D texture;

        public Curtain(Game game) : base(game) { }

        public float Velocity { set { this.transit.Velocity = value; } }

        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(this.GraphicsDevice);
            this.texture = new Texture2D(this.GraphicsDevice, 1, 1, 1, TextureUsage.None, SurfaceFormat.Color);
            this.texture.SetData(new[] { Color.White });
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            this.transit.Update();
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (this.transit.Amount < 1f)
            {
                Viewport viewport = this.GraphicsDevice.Viewport;
                int top = -(int)(viewport.Height * this.transit.Amount);
                this.spriteBatch.Begin();
                this.spriteBatch.Draw(this.texture, new Rectangle(0, top, viewport.Width, viewport.Height), this.color);
                this.spriteBatch.End();
            }
            base.Draw(gameTime);
        }
    }
}
