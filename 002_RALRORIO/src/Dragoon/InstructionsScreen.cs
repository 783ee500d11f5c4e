/*
 * The "How To Play" page: the controls, one centered line each, faded by a Transit kept between 0
 * and 1 that Velocity drives. It reads no input; PageFeeder leaves the page on the owner's A.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon
{
    /// <summary>
    /// Update steps the fade once per frame. While the amount is above zero, Draw lays the lines
    /// out top to bottom from a fifth of the way down the screen, each centred across the width,
    /// all with one alpha taken from the amount.
    /// </summary>
    class InstructionsScreen : DrawableGameComponent
    {
        static readonly string[] lines = new string[]
        {
            "How To Play",
            "",
            "Move: W A S D / Left Stick",
            "Kick: Z / A",
            "Slash: X / X",
            "Guard: C / RB",
            "Dodge: V / LB",
            "Special: Down, Forward, Slash",
            "Menu: Escape / Start",
            "",
            "Push A Button",
        };
        readonly Transit transit = new Transit() { InternalMin = 0f, InternalMax = 1f };
        CustomSpriteFont font;

        public InstructionsScreen(Game game, Settings settings) : base(game) { }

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
                // The text is 0.6 of font size on a 1280-wide viewport and scales with the width;
                // at 800 wide it is 0.6 * 800 / 1280 = 0.375.
                float scale = 0.6f * this.GraphicsDevice.Viewport.Width / 1280f;
                Color color = new Color(Color.White, this.transit.Amount);
                Vector2 position = new Vector2(this.GraphicsDevice.Viewport.Width * 0.5f, this.GraphicsDevice.Viewport.Height * 0.2f);
                foreach (string line in lines)
                {
                    Vector2 size = this.font.MeasureString(line, scale);
                    this.font.DrawString(line, new Vector2(position.X - size.X * 0.5f, position.Y), color, scale);
                    // The step follows each line's own measured height, so the gap after a line
                    // depends on what the font reports for it, blank lines included.
                    position.Y += size.Y * 1.25f;
                }
            }
            base.Draw(gameTime);
        }
    }
}
