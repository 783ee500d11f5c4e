/*
 * Draws single icons from the Buttons texture, treated as an 8x8 grid of 256-pixel cells and
 * indexed by IconKind value. Callers wrap Draw calls between Begin and End, because Draw only adds
 * sprites to the SpriteBatch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RALRORIO.Dragoon
{
    internal class IconDisplay : DrawableGameComponent
    {
        const int NumberX = 8;
        const int NumberY = 8;
        const int Width = 256;
        const int Height = 256;

        readonly private Rectangle[] rectangles = new Rectangle[NumberX * NumberY];
        private SpriteBatch spriteBatch;
        private Texture2D texture;
        public IconDisplay(Game game) : base(game)
        {
            for (int i = 0; i < this.rectangles.Length; ++i) {
                int x = i % NumberX;
                int y = i / NumberX;
                // Cell i sits at column i % 8, row i / 8; e.g. 33 gives (256, 1024).
                this.rectangles[i] = new Rectangle(x * Width, y * Height, Width, Height);
            }
        }

        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(this.GraphicsDevice);
            this.texture = this.Game.Content.Load<Texture2D>("Buttons");
            base.LoadContent();
        }

        public void Begin()
        {
            this.spriteBatch.Begin();
        }

        public void Draw(IconKind kind, Vector2 position, Vector2 scale, Color color)
        {
            // The origin is the cell's top-left corner, and scale multiplies the 256-pixel cell,
            // so 0.25 draws 64 pixels wide.
            this.spriteBatch.Draw(this.texture, position, this.rectangles[(int)kind], color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        public void End()
        {
            this.spriteBatch.End();
        }
    }
}
