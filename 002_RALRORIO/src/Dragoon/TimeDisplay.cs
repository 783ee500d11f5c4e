/*
 * Shows an elapsed frame count as a timer at the top center. Whole seconds appear in large brush
 * text, followed by the leftover frames in half-size text after an apostrophe. Update advances the
 * shared ElapseTimeCounter, and Draw reads its Frames.
 */
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RALRORIO.Dragoon
{
    class TimeDisplay : DrawableGameComponent
    {
        readonly private ElapseTimeCounter timer;
        readonly StringBuilder secondsText = new StringBuilder();
        readonly StringBuilder framesText = new StringBuilder();
        SpriteBatch spriteBatch;
        SpriteFont font;
        CustomSpriteFont brushFont;
        public TimeDisplay(Game game, ElapseTimeCounter timer) : base(game) { this.timer = timer; }
        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(this.GraphicsDevice);
            this.font = this.Game.Content.Load<SpriteFont>("default");
            this.brushFont = new CustomSpriteFont(this.Game.Content.Load<Texture2D>("BrushFont"));
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // The counter is driven from here, once per Update of this component.
            this.timer.Update();
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime) {
            float secondsScale = 1.0f;
            float framesScale = 0.5f;
            float scaleFactor = this.GraphicsDevice.Viewport.Width / (float)1280;
            Vector2 position = new Vector2(this.GraphicsDevice.Viewport.Width * (1f / 2), 64 * scaleFactor);
            Helper.Clear(this.secondsText);
            // Sixty frames make a second: 1234 frames gives 20 seconds and 34 frames.
            RALRORIO.Framework.Helper.AppendCustom(this.secondsText, this.timer.Frames / 60, 2, '0');
            Helper.Clear(this.framesText);
            this.framesText.Append('\'');
            RALRORIO.Framework.Helper.AppendCustom(this.framesText, this.timer.Frames  % 60, 2, '0');
            float secondsHalfWidth = this.brushFont.MeasureString(this.secondsText, secondsScale * scaleFactor).X * 0.5f;
            float framesHalfWidth = this.brushFont.MeasureString(this.framesText, framesScale * scaleFactor).X * 0.5f;
            // Starting left of center by both half widths plus a 12-pixel gap centers the pair 12
            // scaled pixels left of the middle. For example, widths 80 and 30 at 1280 wide start
            // the seconds at 573 and the frames at 653.
            position.X -= secondsHalfWidth + framesHalfWidth + 12 * scaleFactor;
            this.brushFont.DrawString(this.secondsText, position, Color.White, secondsScale * scaleFactor);
            position.X += secondsHalfWidth * 2;
            this.brushFont.DrawString(this.framesText, position, Color.White, framesScale * scaleFactor);
            base.Draw(gameTime);
        }
    }
}
