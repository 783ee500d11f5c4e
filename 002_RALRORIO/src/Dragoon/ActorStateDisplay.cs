/*
 * Draws a fighter's on-screen marks: a character derived from the target's brain kind, and up to
 * eight spinning round-win icons. Both go on the left side, or on the right when Flip is set.
 * Update advances a spin angle that Draw uses for the win icons. Positions and sizes scale from a
 * 1280-pixel-wide layout. Nothing is drawn while Target is null.
 */
using System;
using System.Text;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using DebugSample;

namespace RALRORIO.Dragoon
{
    internal class ActorStateDisplay : DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        CustomSpriteFont font;
        readonly StringBuilder text = new StringBuilder();
        float rotation;
        /// <summary>
        /// 0.2π is a 36-degree offset. Odd icons use this offset minus the angle, so they spin
        /// opposite to even icons and start out of line with them.
        /// </summary>
        static float RotationOffset = MathHelper.Pi * 0.2f;
        /// <summary>
        /// Spreads a quarter turn over 60 updates, so at 60 updates per second the icons turn a
        /// quarter each second.
        /// </summary>
        static float RotationSpeed = MathHelper.PiOver2 * (1.0f / 60.0f);
        public bool Flip;
        public Actor Target;

        public ActorStateDisplay(Game game) : base(game)
        {
        }

        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(this.GraphicsDevice);
            this.font = new CustomSpriteFont(this.Game.Content.Load<Texture2D>("BrushFont"));
            base.LoadContent();
        }

        /// <summary>
        /// Calls are compiled in only when TRACE is defined. It shows Target's life, motion kind
        /// name and frame, centered over the player's quarter of the screen.
        /// </summary>
        [Conditional("TRACE")]
        private void DrawDebugStatus()
        {
            float scaleFactor = this.GraphicsDevice.Viewport.Width / (float)1280;
            float scale = 0.25f;
            Vector2 position = new Vector2(this.GraphicsDevice.Viewport.Width * (Flip ? 3f / 4 : 1f / 4), 16);
            Helper.Clear(this.text);
            RALRORIO.Framework.Helper.AppendCustom(this.text, this.Target.MotionControl.State.Life);
            this.text.Append(", ");
            this.text.Append(RALRORIO.Dragoon.EnumStrings<RALRORIO.Dragoon.MotionKind>.Instance[(byte)this.Target.MotionControl.Kind]);
            this.text.Append("[");
            RALRORIO.Framework.Helper.AppendCustom(this.text, this.Target.MotionControl.Frame, 3, '0');
            this.text.Append("]");
            position.X -= this.font.MeasureString(this.text, scale * scaleFactor).X * 0.5f;
            this.font.DrawString(this.text, position, Color.SkyBlue, scale * scaleFactor);
        }

        public override void Update(GameTime gameTime)
        {
            // Flip reverses the spin. WrapAngle keeps the angle within -π to π.
            if (Flip)
                this.rotation = MathHelper.WrapAngle(this.rotation - RotationSpeed);
            else this.rotation = MathHelper.WrapAngle(this.rotation + RotationSpeed);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (this.Target != null) {
                float scaleFactor = this.GraphicsDevice.Viewport.Width / (float)1280;
                Helper.Clear(this.text);
                // BrainKind counts from None = -1, so adding one turns None into code 0 and
                // Player1 into 1.
                this.text.Append((Char)(this.Target.MotionControl.Input.Source.BrainKind + 1));
                Vector2 scale = new Vector2(2.0f * scaleFactor, 2.0f * scaleFactor);
                // At 1280x720 the scale is 2, so the glyph sits at x = 128 - 64 = 64 (1152 - 64 =
                // 1088 when flipped) and y = 720 - 160 = 560.
                Vector2 position = new Vector2(this.GraphicsDevice.Viewport.Width * (Flip ? 9f / 10 : 1f / 10) - 32 * scale.X, this.GraphicsDevice.Viewport.Height - 80 * scale.Y);
                this.font.DrawString(this.text, position, Color.White, scale);
                Helper.Clear(this.text);
                this.text.Append('\u0010');
                Vector2 iconScale = new Vector2(2.0f * scaleFactor, 2.0f * scaleFactor);
                Vector2 spacing = Flip ? new Vector2(-12 * iconScale.X, 0) : new Vector2(12 * iconScale.X, 0);
                // At most eight icons are drawn, however many rounds are won. Each steps 24
                // reference pixels outward, to the left when flipped.
                for (int i = 0, I = Math.Min(this.Target.MotionControl.State.RoundWin, 8); i < I; ++i) {
                    Vector2 distance = new Vector2(i * spacing.X, i * spacing.Y);
                    Vector2 at = new Vector2(this.GraphicsDevice.Viewport.Width * (Flip ? 17f / 20 : 3f / 20) + distance.X, this.GraphicsDevice.Viewport.Height - 40 * iconScale.Y);
                    this.font.DrawString(this.text, at, Color.White, iconScale, (i & 1) != 0 ? RotationOffset - this.rotation : this.rotation, new Vector2(32 * 2, 32 * 2));
                }
            }
            base.Draw(gameTime);
        }
    }
}
