/*
 * Renders a scene with optional edge outlines and a sketch look by drawing into off-screen targets
 * and then through a post-process effect. When edges are on, Draw first has the DrawNormalDepth
 * handler fill normalDepthRenderTarget. DrawColor then draws the scene into sceneRenderTarget, or
 * straight to the back buffer when neither effect is on. Draw finally switches back to the back
 * buffer and calls ApplyPostprocess to copy the scene through the chosen technique. Update only
 * moves the sketch jitter, and SettingsIndex picks the active preset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Framework;

namespace NonPhotoRealistic
{
    public class NonPhotoRealisticComponent : DrawableGameComponent
    {
        private Random random = new Random();
        /// <summary>
        /// Index into NonPhotoRealisticSettings.PresetSettings; it must stay within that array,
        /// since Settings reads it on every Update and Draw.
        /// </summary>
        public int SettingsIndex = 4;

        private SpriteBatch spriteBatch;
        private Effect postprocessEffect;
        private Texture2D sketchTexture;
        private Vector2 sketchJitter;
        private TimeSpan timeToNextJitter;

        // シャドウマップと同じでRenderTarget2Dで表示対象を持つリソースを作成する.
        public RenderTarget2D sceneRenderTarget;
        public RenderTarget2D normalDepthRenderTarget;

        /// <summary>
        /// Both events are invoked without a null check, so DrawNormalDepth needs a subscriber
        /// while edge detection is on, and DrawColor needs one always.
        /// </summary>
        public event Action DrawNormalDepth;
        public event Action DrawColor;

        public NonPhotoRealisticSettings Settings
        {
            get { return NonPhotoRealisticSettings.PresetSettings[this.SettingsIndex]; }
        }

        public NonPhotoRealisticComponent(Game game)
            :base(game)
        {
        }
        
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            postprocessEffect = Game.Content.Load<Effect>("ShiningEdge/PostprocessEffect");
            sketchTexture = Game.Content.Load<Texture2D>("ShiningEdge/SketchTexture");
            // Both targets take the back buffer's size, format and multisampling as they are at
            // load time.
            var pp = GraphicsDevice.PresentationParameters;
            sceneRenderTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, pp.BackBufferFormat, pp.MultiSampleType, pp.MultiSampleQuality);
            normalDepthRenderTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, pp.BackBufferFormat, pp.MultiSampleType, pp.MultiSampleQuality, RenderTargetUsage.PreserveContents);
        }

        protected override void UnloadContent()
        {
            if (sceneRenderTarget != null)
            {
                sceneRenderTarget.Dispose();
                sceneRenderTarget = null;
            }

            if (normalDepthRenderTarget != null)
            {
                normalDepthRenderTarget.Dispose();
                normalDepthRenderTarget = null;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (Settings.SketchJitterSpeed > 0.0f)
            {
                timeToNextJitter -= gameTime.ElapsedGameTime;

                // The period is added to the leftover time instead of replacing it, so any
                // overshoot carries over. Example with SketchJitterSpeed 0.1 and 0.04-second
                // frames: 0.1, 0.06, 0.02, then -0.02 picks a new jitter and leaves 0.08. The
                // timer starts at zero, so the first update picks a jitter at once.
                if (timeToNextJitter <= TimeSpan.Zero)
                {
                    sketchJitter.X = random.NextSingle();
                    sketchJitter.Y = random.NextSingle();
                    timeToNextJitter += TimeSpan.FromSeconds(Settings.SketchJitterSpeed);
                }
            }

            base.Update(gameTime);
        }
        
        public void ApplyPostprocess()
        {
            var parameters = postprocessEffect.Parameters;
            if (Settings.EnableSketch)
            {
                parameters["SketchThreshold"].SetValue(Settings.SketchThreshold);
                parameters["SketchBrightness"].SetValue(Settings.SketchBrightness);
                parameters["SketchJitter"].SetValue(sketchJitter);
                parameters["SketchTexture"].SetValue(sketchTexture);
            }

            string techniqueName;
            // Edges with sketch use EdgeDetectColorSketch or EdgeDetectMonoSketch, edges alone use
            // EdgeDetect, and sketch alone uses ColorSketch or MonoSketch, chosen by
            // SketchInColor.
            if (Settings.EnableEdgeDetect)
            {
                Vector2 screenResolution = new Vector2(sceneRenderTarget.Width, sceneRenderTarget.Height);
                // Reads the normal-depth target only after Draw has switched the device away from
                // it.
                var normalDepthTexture = normalDepthRenderTarget.GetTexture();

                parameters["EdgeWidth"].SetValue(Settings.EdgeWidth);
                parameters["EdgeIntensity"].SetValue(Settings.EdgeIntensity);
                parameters["ScreenResolution"].SetValue(screenResolution);
                parameters["NormalDepthTexture"].SetValue(normalDepthTexture);

                if (Settings.EnableSketch)
                {
                    techniqueName = Settings.SketchInColor ? "EdgeDetectColorSketch" : "EdgeDetectMonoSketch";
                }
                else
                {
                    techniqueName = "EdgeDetect";
                }
            }
            else
            {
                techniqueName = Settings.SketchInColor ? "ColorSketch" : "MonoSketch";
            }
            postprocessEffect.CurrentTechnique = postprocessEffect.Techniques[techniqueName];

            // Immediate sorting sets the batch's own shaders at Begin, so the effect pass begun
            // after it is the one the full-screen copy goes through; End still comes before the
            // pass and the effect are ended. Blend mode None makes the copy replace the back buffer.
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            postprocessEffect.Begin();
            postprocessEffect.CurrentTechnique.Passes[0].Begin();

            spriteBatch.Draw(sceneRenderTarget.GetTexture(), Vector2.Zero, Color.White);

            spriteBatch.End();
            postprocessEffect.CurrentTechnique.Passes[0].End();
            postprocessEffect.End();
        }

        public override void Draw(GameTime gameTime)
        {
            var device = GraphicsDevice;

            // 法線と深度をレンダーターゲットに.
            if (Settings.EnableEdgeDetect)
            {
                device.SetRenderTarget(0, normalDepthRenderTarget);
                device.Clear(Color.Black);
                DrawNormalDepth();
            }

            // カラーをレンダーターゲットに.
            if (Settings.EnableEdgeDetect || Settings.EnableSketch)
            {
                device.SetRenderTarget(0, sceneRenderTarget);
            }
            else
            {
                device.SetRenderTarget(0, null);
            }
            DrawColor();

            // 予め作っておいたレンダーターゲットを
            // フレームバッファに張り付けて画面いっぱいの矩形を描画することで
            // フレームバッファに対する後処理を行います。
            if (Settings.EnableEdgeDetect || Settings.EnableSketch)
            {
                // Switching to the back buffer must come before ApplyPostprocess, which then reads
                // sceneRenderTarget's texture.
                device.SetRenderTarget(0, null);
                ApplyPostprocess();
            }

            base.Draw(gameTime);
        }

    }
}
