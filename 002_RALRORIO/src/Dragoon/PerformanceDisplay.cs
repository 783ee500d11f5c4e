/*
 * Shows a text readout of update time, frame time and frames per second, plus optional timing
 * bars, and F11 shows or hides it. A stopwatch started in LoadContent timestamps every Draw call.
 * From those timestamps Count derives the last frame's span and a frame rate refreshed about once
 * per second. A second stopwatch, run between calls to Start and Stop, supplies the update time.
 * Draw formats both into a reused StringBuilder and measures the bars against the game's target
 * frame time.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using RALRORIO.Framework;

namespace RALRORIO.Dragoon {
    class PerformanceDisplay : DrawableGameComponent {
        /// <summary>
        /// Runs without pause from LoadContent onwards; Count only subtracts its readings, so only
        /// the differences matter.
        /// </summary>
        readonly Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// Start resets and restarts it and Stop freezes it; Draw reads Elapsed at that moment, and
        /// the value keeps growing if Stop has not been called.
        /// </summary>
        readonly Stopwatch updateWatch = new Stopwatch();
        TimeSpan fpsUpdateSpan = TimeSpan.FromSeconds(1);

        SpriteBatch spriteBatch;
        CustomSpriteFont font;

        readonly KeyboardInput input = new KeyboardInput();

        readonly StringBuilder text = new StringBuilder();

        TimeSpan span, previous, recent;
        int frame;

        double recentFPS;

        Texture2D texture;

        Color
            TargetColor = new Color(0x40, 0x40, 0x40, 0x80),
            UpdateColor = new Color(0xFF, 0x00, 0x00, 0x80),
            FrameColor = new Color(0x00, 0x80, 0x60, 0x80);

        TimeSpan updateSpan;

        public Property<bool> PerformanceInfoVisible;
        public bool BarVisible;

        public PerformanceDisplay(Game game, Property<bool> performanceInfoVisible) : base(game) {
            this.PerformanceInfoVisible = performanceInfoVisible;
        }

        public void Start() {
            updateWatch.Reset();
            updateWatch.Start();
        }

        public void Stop() {
            updateWatch.Stop();
        }

        protected override void LoadContent() {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = new CustomSpriteFont(Game.Content.Load<Texture2D>("BrushFont"));

            stopwatch.Reset();
            stopwatch.Start();

            texture = new Texture2D(GraphicsDevice, 1, 1, 1, TextureUsage.None, SurfaceFormat.Color);
            texture.SetData(new[] { Color.White });
            base.LoadContent();
        }

        public override void Update(GameTime gameTime) {
            input.Update();

            // Toggling Visible stops Draw, so Count is not called and frames are not counted while
            // the display is hidden; Update still runs, which is why the key is read here.
            if(input.IsKeyPress(Keys.F11))
                Visible = !Visible;

            base.Update(gameTime);
        }

        void Count() {
            frame++;
            var now = stopwatch.Elapsed;
            var update = now - recent;
            // The rate is refreshed at most once per fpsUpdateSpan, and recentFPS keeps its
            // previous value until then: 61 frames counted over 1.0167 s gives about 60.0 fps.
            if(update >= fpsUpdateSpan) {
                recentFPS = frame / update.TotalSeconds;
                frame = 0;
                recent = now;
            }
            // span is the time between this Draw and the previous one; the first call measures
            // from the stopwatch start.
            span = now - previous;
            previous = now;
        }

        /// <summary>
        /// Appends value truncated, not rounded, to two decimals, e.g. 16.678 gives p = 16 and q =
        /// floor(67.8) = 67, so "16.67"; q is padded, so 5 hundredths prints as "05".
        /// </summary>
        public void Add(double value) {
            var p = Math.Floor(value);
            var q = Math.Floor((value - p) * 100);
            text.AppendCustom((int)p);
            text.Append('.');
            text.AppendCustom((int)q, 2, '0');
        }

        public override void Draw(GameTime gameTime) {
            Count();
            updateSpan = updateWatch.Elapsed;

            {
                if(PerformanceInfoVisible.Value) {
                    var scale = ScaleHelper.Scale(this) * new Vector2(0.4f, 0.5f);
                    text.Format("Update: ");
                    Add(updateSpan.TotalMilliseconds);
                    text.Append(" ms\nFrame: ");
                    Add(span.TotalMilliseconds);
                    text.Append(" ms\n");
                    Add(recentFPS);
                    text.Append(" fps");

                    var measure = font.MeasureString(text, scale);
                    font.DrawString(text, new Vector2(scale.X * 192, GraphicsDevice.Viewport.Height - 64 - measure.Y), Color.SkyBlue, scale);
                }
            }

            if(BarVisible) {
                // This local span holds the target frame time in milliseconds and shadows the
                // field, which is why the measured times below are reached through this.
                var span = Game.TargetElapsedTime.TotalMilliseconds;
                spriteBatch.Begin();
                {
                    var width = GraphicsDevice.Viewport.Width - 64;
                    // The grey track spans the full width, which stands for one target frame, e.g.
                    // width 1216 and a 16.67 ms target turn an 8.33 ms frame into a bar of about
                    // 607 pixels, and longer frames run past the track.
                    spriteBatch.Draw(texture, new Rectangle(32, GraphicsDevice.Viewport.Height - 32, width, 6), TargetColor);
                    spriteBatch.Draw(texture, new Rectangle(32, GraphicsDevice.Viewport.Height - 32 + 1, (int)(this.span.TotalMilliseconds / span * width), 4), FrameColor);
                    // Drawn after the frame bar, so the red update bar sits on top where the two
                    // overlap.
                    spriteBatch.Draw(texture, new Rectangle(32, GraphicsDevice.Viewport.Height - 32 + 1, (int)(this.updateSpan.TotalMilliseconds / span * width), 4), UpdateColor);
                }
                spriteBatch.End();
            }

            base.Draw(gameTime);
        }
    }
}
