/*
 * Draws one frame of a loading screen: a full-screen background, a swinging pendulum, a stepped
 * spinner and a caption, all timed from the wall clock rather than game time. Draw clears the
 * screen, draws everything in one additive batch, then sleeps briefly before passing on to the
 * base class.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Framework;

namespace RALRORIO
{
    class AsynchronousNowLoadingAnimationPendulum : AsynchronousDrawing
    {
        private SpriteBatch spriteBatch;
        private Texture2D texture;
        private Texture2D background;
        private Rectangle pendulumRectangle = new Rectangle(0, 0, 256, 256);
        private Rectangle rotatorRectangle = new Rectangle(256, 0, 256, 256);
        private Rectangle textRectangle = new Rectangle(0, 256, 256, 256);
        private Vector2 pendulumOrigin = new Vector2(128, 64);
        private Vector2 origin = new Vector2(128, 128);

        public AsynchronousNowLoadingAnimationPendulum(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            texture = Content.Load<Texture2D>("NowLoading");
            background = Content.Load<Texture2D>("Dragoon");
            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            texture.Dispose();
            spriteBatch.Dispose();
            base.UnloadContent();
        }

        protected override void Draw()
        {
            Viewport viewport = GraphicsDevice.Viewport;
            Rectangle titleSafeArea = viewport.TitleSafeArea;
            // The anchor sits 64 pixels left of and below the title-safe top-right corner. The
            // pendulum is drawn 64 pixels higher, and the other sprites at the anchor.
            Vector2 position = new Vector2(titleSafeArea.Right - 64, titleSafeArea.Top + 64);
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteBlendMode.Additive);
            var now = DateTime.Now;
            float elapsedTime = now.Second + now.Millisecond * 1e-3f;
            // t runs from 0 to 59.999 within each minute. sin(tπ)·π/4 swings ±45° with a 2-second
            // period, and at the wrap sin(60π) and sin(0) are both 0, so the swing does not jump.
            float rotation = (float)(Math.Sin(elapsedTime * Math.PI) * Math.PI / 4.0);

            position.Y -= 64;
            spriteBatch.Draw(background, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), Color.White);
            spriteBatch.Draw(texture, position, pendulumRectangle, Color.White, rotation, pendulumOrigin, 1, SpriteEffects.None, 0);
            
            position.Y += 64;
            // Snapping t down to a multiple of 0.125 turns the spinner in 45° steps, one full turn
            // per second. For example, t = 3.30 becomes 3.25 turns, which shows as a quarter turn.
            rotation = (elapsedTime - (elapsedTime % 0.125f)) * 2 * Microsoft.Xna.Framework.MathHelper.Pi;
            spriteBatch.Draw(texture, position, rotatorRectangle, Color.White, rotation, origin, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(texture, position, textRectangle, Color.White, 0, origin, 1, SpriteEffects.None, 0);

            spriteBatch.End();
            // 1000 / 66 is integer division, so the wait is 15 ms.
            System.Threading.Thread.Sleep(1000 / 66);
            base.Draw();
        }
    }
}
