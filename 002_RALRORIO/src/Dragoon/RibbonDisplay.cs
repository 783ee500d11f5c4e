/*
 * A name banner for each side, slot 0 on the left and 1 on the right, naming the character the
 * side's costume stands for. All banners fade together by a Transit kept between 0 and 1 that
 * Velocity drives; Scale sizes them (1 on the selection screen, 0.5 in a fight).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon
{
    /// <summary>
    /// Show records which costume a side stands for and marks the side shown; Hide only clears the
    /// mark, so the costume stays until the next Show. Update steps the fade each frame. Draw names
    /// every shown side in orange at one shared alpha, and draws no banner while the amount is zero
    /// or below.
    /// </summary>
    class RibbonDisplay : DrawableGameComponent
    {
        static readonly string[] names = new string[]
        {
            "Lulie Skylight",
            "Lulie Candlelight",
        };
        readonly Transit transit = new Transit() { InternalMin = 0f, InternalMax = 1f };
        /// <summary>
        /// Indexed by side, so Show and Hide take side 0 or 1, and any other side throws.
        /// </summary>
        readonly bool[] shown = new bool[2];
        /// <summary>
        /// Each entry indexes names, so a costume must be 0 or 1, or Draw throws once that side is
        /// shown.
        /// </summary>
        readonly int[] costumes = new int[2];
        CustomSpriteFont font;
        public float Scale = 1f;

        public RibbonDisplay(Game game, Settings settings) : base(game) { }

        public float Velocity
        {
            get { return this.transit.Velocity; }
            set { this.transit.Velocity = value; }
        }

        public void Show(int side, int costume)
        {
            this.shown[side] = true;
            this.costumes[side] = costume;
        }

        public void Hide(int side)
        {
            this.shown[side] = false;
        }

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
            if (this.transit.Amount > 0f)
            {
                // Scale is relative to a 1280-wide viewport: Scale 0.5 on a viewport 1920 wide
                // gives 0.5 * 1920 / 1280 = 0.75.
                float scale = this.Scale * this.GraphicsDevice.Viewport.Width / 1280f;
                Color color = new Color(Color.Orange, this.transit.Amount);
                for (int side = 0; side < this.shown.Length; side++)
                {
                    if (this.shown[side])
                    {
                        string name = names[this.costumes[side]];
                        // Each banner is centred on a quarter or three quarters of the width, a
                        // fifth of the way down, by subtracting half its measured size.
                        Vector2 position = new Vector2(this.GraphicsDevice.Viewport.Width * (side == 0 ? 1f / 4 : 3f / 4), this.GraphicsDevice.Viewport.Height * 0.2f);
                        this.font.DrawString(name, position - this.font.MeasureString(name, scale) * 0.5f, color, scale);
                    }
                }
            }
            base.Draw(gameTime);
        }
    }
}
