/*
 * Draws and measures text from one texture laid out as a 16×16 grid of equal glyph cells, where a
 * character's code is the index of its cell. The constructor cuts the texture into 256 source
 * rectangles. MeasureString and DrawString then walk the text with the same advance and newline
 * rule, so a measured size matches the drawn layout. All sizes are multiplied by systemScale
 * first. Each DrawString call runs its own Begin/End pair on a private SpriteBatch, separate from
 * any batch the caller has open.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RALRORIO.Dragoon
{
    class CustomSpriteFont
    {
        const float systemScale = 0.5f; //画像のサイズをスプライトサイズで割ると良い
        SpriteBatch spriteBatch;
        Texture2D texture;
        Rectangle[] rectangles;
        public readonly GraphicsDevice GraphicsDevice;
        const int horizontalGrid = 16;
        const int verticalGrid = 16;
        /// <summary>
        /// width and height are one cell's pixel size. spacing is added to width to give the
        /// horizontal advance, so neighbouring cells overlap when drawn.
        /// </summary>
        int width, height, lineHeight, spacing;
        public CustomSpriteFont(Texture2D texture)
        {
            this.GraphicsDevice = texture.GraphicsDevice;
            spriteBatch = new SpriteBatch(this.GraphicsDevice);
            this.texture = texture;
            rectangles = new Rectangle[horizontalGrid * verticalGrid];
            // Integer arithmetic gives -32, a fixed value not taken from the texture, so the
            // overlap is half a cell only when cells are 64 pixels wide.
            spacing = -64 / 2;
            width = texture.Width / horizontalGrid;
            height = texture.Height / verticalGrid;
            lineHeight = texture.Height / verticalGrid;
            // Cells are numbered row by row: index 17 gives x = 1, y = 1, the second cell of the
            // second row, so glyphs in the texture must be placed in character-code order.
            for (int i = 0; i < horizontalGrid * verticalGrid; ++i)
            {
                int x = i % horizontalGrid;
                int y = i / horizontalGrid;

                rectangles[i] = new Rectangle(width * x, height * y, width, height);
            }
        }
        /// <summary>
        /// Returns the unscaled cell height, without systemScale, unlike the heights MeasureString
        /// returns.
        /// </summary>
        public float LineHeight { get { return lineHeight; } }
        public Vector2 MeasureString(string text) { return MeasureString(text, Vector2.One); }
        public Vector2 MeasureString(string text, float scale) { return MeasureString(text, new Vector2(scale, scale)); }
        public Vector2 MeasureString(StringBuilder text, float scale) { return MeasureString(text, new Vector2(scale, scale)); }
        /// <summary>
        /// Height starts at one line, so an empty string measures as (0, one line). Each newline
        /// closes the current line's width and adds a line, and X ends as the widest line. Example
        /// with 64-pixel cells at scale 1: each character adds (64 - 32) × 0.5 = 16, so "ab\nc" has
        /// lines of 32 and 16 and measures (32, 64).
        /// </summary>
        public Vector2 MeasureString(string text, Vector2 scale)
        {
            scale *= systemScale;
            Vector2 size = Vector2.Zero;
            size.Y = lineHeight * scale.Y;
            float width = 0;
            foreach (char c in text)
            {
                switch (c)
                {
                    case '\n':
                        size.X = Math.Max(size.X, width);
                        width = 0;
                        size.Y += lineHeight * scale.Y;
                        break;
                    default:
                        width += (this.width + spacing) * scale.X;
                        break;
                }
            }
            // Takes in the last line, which has no trailing newline to close it.
            size.X = Math.Max(size.X, width);
            return size;
        }
        public Vector2 MeasureString(StringBuilder text, Vector2 scale)
        {
            scale *= systemScale;
            Vector2 size = Vector2.Zero;
            size.Y = lineHeight * scale.Y;
            float width = 0;
            for (int i = 0; i < text.Length; ++i)
            {
                switch (text[i])
                {
                    case '\n':
                        size.X = Math.Max(size.X, width);
                        width = 0;
                        size.Y += lineHeight * scale.Y;
                        break;
                    default:
                        width += (this.width + spacing) * scale.X;
                        break;
                }
            }
            size.X = Math.Max(size.X, width);
            return size;
        }

        public void DrawString(string text, Vector2 location, Color color) { DrawString(text, location, color, Vector2.One); }
        public void DrawString(string text, Vector2 location, Color color, float scale) { DrawString(text, location, color, new Vector2(scale, scale)); }
        public void DrawString(StringBuilder text, Vector2 location, Color color, float scale) { DrawString(text, location, color, new Vector2(scale, scale)); }
        /// <summary>
        /// Every non-newline character, '\r' included, is drawn from the cell at its code, so codes
        /// must be below 256 or the rectangles lookup goes out of range.
        /// </summary>
        public void DrawString(string text, Vector2 location, Color color, Vector2 scale)
        {
            scale *= systemScale;
            spriteBatch.Begin();
            Vector2 pos = location;
            for (int i = 0; i < text.Length; ++i)
            {
                switch (text[i])
                {
                    default:
                        spriteBatch.Draw(texture, pos, rectangles[text[i]], color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                        pos.X += (width + spacing) * scale.X;
                        break;
                    case '\n':
                        // A newline returns to the starting X and drops one scaled line, mirroring
                        // MeasureString.
                        pos.X = location.X;
                        pos.Y += lineHeight * scale.Y;
                        break;
                }
            }
            spriteBatch.End();
        }
        public void DrawString(StringBuilder text, Vector2 location, Color color, Vector2 scale) { DrawString(text, location, color, scale, 0, Vector2.Zero); }
        /// <summary>
        /// Rotation and origin apply to each glyph on its own. Positions still advance along the
        /// unrotated X axis, so the string does not turn as a whole.
        /// </summary>
        public void DrawString(StringBuilder text, Vector2 location, Color color, Vector2 scale, float rotation, Vector2 origin)
        {
            scale *= systemScale;
            spriteBatch.Begin();
            Vector2 pos = location;
            for (int i = 0; i < text.Length; ++i)
            {
                switch (text[i])
                {
                    default:
                        spriteBatch.Draw(texture, pos, rectangles[text[i]], color, rotation, origin, scale, SpriteEffects.None, 0);
                        pos.X += (width + spacing) * scale.X;
                        break;
                    case '\n':
                        pos.X = location.X;
                        pos.Y += lineHeight * scale.Y;
                        break;
                }
            }
            spriteBatch.End();
        }
    }
}
