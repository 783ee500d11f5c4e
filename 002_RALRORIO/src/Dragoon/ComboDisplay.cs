/*
 * Shows the combo count as "N Hits" once it reaches two, on the left quarter of the screen or the
 * right when Flip is set, and shakes it when the count changes. The State setter moves the
 * ComboChanged subscription to the new state. The handler raises a shake amplitude, Update decays
 * it, and Draw offsets the text randomly by up to that amplitude.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using DebugSample;

namespace RALRORIO.Dragoon
{
    internal class ComboDisplay : DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        SpriteFont font;
        CustomSpriteFont brushFont;
        readonly StringBuilder text = new StringBuilder();
        ActorState state;
        Vector2 scale = new Vector2(1.5f, 1.5f);
        Random random = new Random();
        float amplitude;

        public ActorState State
        {
            set
            {
                // Unsubscribing from the old state first stops a replaced state from still
                // triggering shakes. Assigning null leaves no subscription.
                if (this.state != null)
                    this.state.ComboChanged -= this.ComboChanged;
                this.state = value;
                if (this.state != null)
                    this.state.ComboChanged += this.ComboChanged;
            }
            get { return this.state; }
        }
        public bool Flip;

        private void ComboChanged(Object sender, EventArgs e)
        {
            this.amplitude = 64;
        }

        public ComboDisplay(Game game) : base(game) {}
        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(this.GraphicsDevice);
            this.font = this.Game.Content.Load<SpriteFont>("default");
            this.brushFont = new CustomSpriteFont(this.Game.Content.Load<Texture2D>("BrushFont"));
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Shrinks the shake by 10% per update: 64, 57.6, 51.8, and about 6.3 after 22 updates.
            this.amplitude *= 1 - 0.1f;
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (this.State != null && this.State.Combo >= 2) {
                float scaleFactor = this.GraphicsDevice.Viewport.Width / (float)1280;
                Helper.Clear(this.text);
                RALRORIO.Framework.Helper.AppendCustom(this.text, this.State.Combo);
                this.text.Append(" Hits");
                Vector2 position = new Vector2(this.GraphicsDevice.Viewport.Width * (Flip ? 3f / 4 : 1f / 4), this.GraphicsDevice.Viewport.Height - 176);
                // Subtracting half the measured width centers the text on the quarter-width point.
                position.X -= this.brushFont.MeasureString(this.text, scale * scaleFactor).X * 0.5f;
                // Each draw picks a fresh offset in [-amplitude, amplitude) on each axis, so the
                // text jitters until the amplitude decays.
                position.X += (float)(random.NextDouble() * 2 - 1) * amplitude;
                position.Y += (float)(random.NextDouble() * 2 - 1) * amplitude;
                this.brushFont.DrawString(this.text, position, Color.Orange, scale * scaleFactor);
            }
            base.Draw(gameTime);
        }
    }
}
