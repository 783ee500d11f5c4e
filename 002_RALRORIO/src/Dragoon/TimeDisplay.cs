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
        readonly StringBuilder text = new StringBuilder();
        readonly StringBuilder text2 = new StringBuilder();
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
            this.timer.Update();
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime) {
            float scale2 = 1.0f;
            float scale1 = 0.5f;
            float scaleFactor = this.GraphicsDevice.Viewport.Width / (float)1280;
            Vector2 position = new Vector2(this.GraphicsDevice.Viewport.Width * (1f / 2), 64 * scaleFactor);
            Helper.Clear(this.text);
            RALRORIO.Framework.Helper.AppendCustom(this.text, this.timer.Frames / 60, 2, '0');
            Helper.Clear(this.text2);
            this.text2.Append('\'');
            RALRORIO.Framework.Helper.AppendCustom(this.text2, this.timer.Frames  % 60, 2, '0');
            float length2 = this.brushFont.MeasureString(this.text, scale2 * scaleFactor).X * 0.5f;
            float length = this.brushFont.MeasureString(this.text2, scale1 * scaleFactor).X * 0.5f;
            position.X -= length2 + length + 12 * scaleFactor;
            this.brushFont.DrawString(this.text, position, Color.White, scale2 * scaleFactor);
            position.X += length2 * 2;
            this.brushFont.DrawString(this.text2, position, Color.White, scale1 * scaleFactor);
            base.Draw(gameTime);
        }
    }
}
