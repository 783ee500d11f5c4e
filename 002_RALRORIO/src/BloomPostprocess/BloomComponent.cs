/*
 * Adds a glow over a finished scene. Draw takes the scene either by resolving the back buffer into
 * resolveTarget or, when a render target is bound, by copying that target into the full-size
 * sceneTarget. It then extracts the bright parts into the quarter-size renderTarget1, blurs them
 * horizontally into renderTarget2 and vertically back into renderTarget1. Finally it blends the
 * result with the scene onto the target that was bound. The device-reset handler, which
 * LoadContent also calls once, builds the buffers; they are released when the device is lost and
 * rebuilt through Resize.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Dragoon;

namespace BloomPostprocess
{
    /// <summary>
    /// Postprocessing component that adds a glowing bloom effect
    /// over an already rendered scene.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        #region Fields

        SpriteBatch spriteBatch;

        // Choose what display settings the bloom should use.
        BloomSettings settings = BloomSettings.PresetSettings[0];


        // Optionally displays one of the intermediate buffers used
        // by the bloom postprocess, so you can see exactly what is
        // being drawn into each rendertarget.
        public enum IntermediateBuffer
        {
            PreBloom,
            BlurredHorizontally,
            BlurredBothWays,
            FinalResult,
        }

        /// <summary>
        /// Passes whose IntermediateBuffer value is greater than this one are drawn without their
        /// effect, so lowering it shows an earlier stage on screen; FinalResult applies every
        /// effect.
        /// </summary>
        IntermediateBuffer showBuffer = IntermediateBuffer.FinalResult;

        // Specifies the set of post-processing effect files
        Effect copyEffect;
        Effect bloomExtractEffect;
        Effect bloomCombineEffect;
        Effect gaussianBlurEffect;

        // List of sample-offset vectors and sample-weight values, blur is a 1D guassian
        float[] sampleWeights = new float[5];
        /// <summary>
        /// Both arrays are reused between blur passes and resized to the effect's sample count the
        /// first time it differs.
        /// </summary>
        Vector2[] sampleOffsets = new Vector2[5];

        ResolveTexture2D resolveTarget;
        RenderTarget2D renderTarget1, renderTarget2, sceneTarget;

        #endregion


        #region Properties


        /// <summary>
        /// Gets or sets the current bloom settings.
        /// </summary>
        public BloomSettings Settings
        {
            get { return settings; }
            // Settings are read on every Draw, so a new value takes effect on the next frame.
            set { settings = value; }
        }


        /// <summary>
        /// Gets or sets which intermediate buffer to display.
        /// </summary>
        public IntermediateBuffer ShowBuffer
        {
            get { return showBuffer; }
            set { showBuffer = value; }
        }


        #endregion


        #region Initialization


        /// <summary>
        /// Constructs a new bloom postprocessing component.
        /// </summary>
        public BloomComponent(Game game)
            : base(game)
        {
            if (game == null)
            {
                throw new ArgumentNullException("game");
            }
        }


        protected override void LoadContent()
        {
            // Load the bloom post-processing xnb's, this is created via standard .fx files
            spriteBatch = new SpriteBatch(GraphicsDevice);
            copyEffect = Game.Content.Load<Effect>(@"Bloom/CopyEffect");
            bloomExtractEffect = Game.Content.Load<Effect>(@"Bloom/BloomExtract");
            bloomCombineEffect = Game.Content.Load<Effect>(@"Bloom/BloomCombine");
            gaussianBlurEffect = Game.Content.Load<Effect>(@"Bloom/GaussianBlur");

            GraphicsDevice.DeviceLost += GraphicsDevice_DeviceLost;
            GraphicsDevice.DeviceReset += GraphicsDevice_DeviceReset;
            // The handler is called directly because no reset event has fired yet, and this
            // creates the buffers for the current back buffer.
            GraphicsDevice_DeviceReset(this, EventArgs.Empty);

        }

        void GraphicsDevice_DeviceLost(object sender, EventArgs e)
        {
            // Frees the render targets when the device is lost; the reset handler rebuilds them
            // from the new back buffer size.
            ReleaseBuffer();
        }

        void ReleaseBuffer()
        {
            if (resolveTarget != null)
                resolveTarget.Dispose();

            if (renderTarget1 != null)
                renderTarget1.Dispose();

            if (renderTarget2 != null)
                renderTarget2.Dispose();

            if (sceneTarget != null)
                sceneTarget.Dispose();
        }

        void CreateResolve()
        {
            if (resolveTarget != null)
                resolveTarget.Dispose();

            var p = GraphicsDevice.PresentationParameters;
            var format = p.BackBufferFormat;
            // Sized and formatted like the back buffer, because ResolveBackBuffer copies the whole
            // back buffer into it.
            resolveTarget = new ResolveTexture2D(GraphicsDevice, p.BackBufferWidth, p.BackBufferHeight, 1, format);
        }

        void CreateBuffer(int width, int height)
        {
            CreateResolve();

            var p = GraphicsDevice.PresentationParameters;
            var format = p.BackBufferFormat;
            sceneTarget = new RenderTarget2D(GraphicsDevice, width, height, 1, format, p.MultiSampleType, p.MultiSampleQuality, RenderTargetUsage.PlatformContents);
            // The bloom buffers are a quarter of the scene size in each direction, e.g. 1280 by
            // 720 gives 320 by 180, so the blur passes touch one sixteenth of the pixels.
            width /= 4;
            height /= 4;

            renderTarget1 = new RenderTarget2D(GraphicsDevice, width, height, 1, format, p.MultiSampleType, p.MultiSampleQuality, RenderTargetUsage.PlatformContents);
            renderTarget2 = new RenderTarget2D(GraphicsDevice, width, height, 1, format, p.MultiSampleType, p.MultiSampleQuality, RenderTargetUsage.PlatformContents);
        }

        void GraphicsDevice_DeviceReset(object sender, EventArgs e)
        {
            var p = GraphicsDevice.PresentationParameters;
            var width = p.BackBufferWidth;
            var height = p.BackBufferHeight;

            Resize(width, height);
        }


        /// <summary>
        /// Releases the render targets.
        /// </summary>
        protected override void UnloadContent()
        {
            if (resolveTarget != null)
                resolveTarget.Dispose();

            if (renderTarget1 != null)
                renderTarget1.Dispose();

            if (renderTarget2 != null)
                renderTarget2.Dispose();

            if (sceneTarget != null)
                sceneTarget.Dispose();

            GraphicsDevice.DeviceLost -= GraphicsDevice_DeviceLost;
            GraphicsDevice.DeviceReset -= GraphicsDevice_DeviceReset;
            spriteBatch.Dispose();
        }


        #endregion


        #region Draw
        void Resize(int width, int height)
        {
            if (sceneTarget == null || width != sceneTarget.Width || height != sceneTarget.Height ||
                renderTarget1.MultiSampleType != GraphicsDevice.PresentationParameters.MultiSampleType ||
                renderTarget1.MultiSampleQuality != GraphicsDevice.PresentationParameters.MultiSampleQuality)
            {
                // ReleaseBuffer runs first so the old targets are disposed before new ones are
                // assigned over the same fields.
                ReleaseBuffer();
                CreateBuffer(width, height);
            }
        }

        /// <summary>
        /// This is where it all happens. Grabs a scene that has already been rendered,
        /// and uses postprocess magic to add a glowing bloom effect over the top of it.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // GetRenderTarget(0) is null when drawing goes to the back buffer, which selects the
            // resolve path.
            var renderTarget = (RenderTarget2D)GraphicsDevice.GetRenderTarget(0);
            Texture2D texture;
            if(renderTarget == null) {
                // Rebuilt when the viewport no longer matches its size; CreateResolve still takes
                // the size from the back buffer.
                if(resolveTarget.Width != GraphicsDevice.Viewport.Width || resolveTarget.Height != GraphicsDevice.Viewport.Height) {
                    CreateResolve();
                }
                // Copies the rendered back buffer into resolveTarget so it can be sampled as a
                // texture.
                GraphicsDevice.ResolveBackBuffer(resolveTarget);
                texture = resolveTarget;

            }
            else {
                // The scene target is unbound so its texture can be read, and it is copied into
                // sceneTarget before being bound again for the final combine.
                GraphicsDevice.SetRenderTarget(0, null);
                Resize(renderTarget.Width, renderTarget.Height);
                texture = DrawFullscreenQuad(renderTarget.GetTexture(), sceneTarget, copyEffect, IntermediateBuffer.PreBloom);
                GraphicsDevice.SetRenderTarget(0, renderTarget);
            }

            bloomExtractEffect.Parameters["BloomThreshold"].SetValue(Settings.BloomThreshold);

            // Draws the scene down into renderTarget1 through the extract effect, using the
            // BloomThreshold set just above.
            var blurLP = DrawFullscreenQuad(texture, renderTarget1, bloomExtractEffect, IntermediateBuffer.PreBloom);

            // One texel step across renderTarget1, so this pass samples along x only; at 320
            // texels wide, dx is 1/320.
            SetBlurEffectParameters(1.0f / renderTarget1.Width, 0);

            var blurHP = DrawFullscreenQuad(blurLP, renderTarget2, gaussianBlurEffect, IntermediateBuffer.BlurredHorizontally);

            // The same step down the columns, e.g. 1/180 for a 180-texel-high buffer, so the
            // second pass blurs along y only.
            SetBlurEffectParameters(0, 1.0f / renderTarget1.Height);

            // Draw from rendertarget 2 back into rendertarget1, using a vertical blur filter
            var blurF = DrawFullscreenQuad(blurHP, renderTarget1, gaussianBlurEffect, IntermediateBuffer.BlurredBothWays);

            var parameters = bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);

            // The unblurred scene goes into texture slot 1 while SpriteBatch binds blurF to slot
            // 0, so the combine effect has both images.
            GraphicsDevice.Textures[1] = texture;

            var vp = GraphicsDevice.Viewport;
            // Drawn at viewport size into whatever target is bound now: the back buffer, or the
            // scene's render target restored above.
            DrawFullscreenQuad(blurF, vp.Width, vp.Height, bloomCombineEffect, IntermediateBuffer.FinalResult);
        }
    

        /// <summary>
        /// Helper for drawing a texture into a rendertarget, using
        /// a custom shader to apply postprocessing effects.
        /// </summary>
        Texture2D DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget,
                                          Effect effect, IntermediateBuffer currentBuffer)
        {
            // Remembers the bound target so the caller's target is bound again on return, which
            // lets each pass leave the scene target in place.
            var prev = (RenderTarget2D)GraphicsDevice.GetRenderTarget(0);

            GraphicsDevice.SetRenderTarget(0, renderTarget);

            DrawFullscreenQuad(texture, GraphicsDevice.Viewport.Width,
                                             GraphicsDevice.Viewport.Height,
                                             effect, currentBuffer);

            
            // Unbinding resolves renderTarget, so GetTexture returns what was just drawn;
            // GetTexture is never called while the target is still bound.
            GraphicsDevice.SetRenderTarget(0, null);

            var retVal = renderTarget.GetTexture();

            GraphicsDevice.SetRenderTarget(0, prev);

            return retVal;
        }


        /// <summary>
        /// Helper for drawing a texture into the current rendertarget,
        /// using a custom shader to apply postprocessing effects.
        /// </summary>
        void DrawFullscreenQuad(Texture2D texture, int width, int height,
                                Effect effect, IntermediateBuffer currentBuffer)
        {
            // SpriteBlendMode.None writes the effect's output over the target without blending it
            // with the earlier contents. Immediate mode sets the batch's own shaders at Begin, so
            // the effect begun after it is the one the sprite is drawn with.
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);

            // Begin the custom effect, if it is currently enabled. If the user has selected one of the
            // intermediate buffers for debugging, it needs to be drawn without any effect applied.
            if (showBuffer >= currentBuffer)
            {
                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();
            }

            var depthEnable = GraphicsDevice.RenderState.DepthBufferEnable;
            var depth = GraphicsDevice.DepthStencilBuffer;
            // The depth test is turned off so the scene's depth buffer cannot reject the quad, and
            // both the depth state and the depth-stencil buffer are put back afterwards for later
            // drawing.
            GraphicsDevice.RenderState.DepthBufferEnable = false;
            
            // Draw using the specified effect.
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);

            spriteBatch.End();

            GraphicsDevice.RenderState.DepthBufferEnable = depthEnable;
            GraphicsDevice.DepthStencilBuffer = depth;

            if (showBuffer >= currentBuffer)
            {
                effect.CurrentTechnique.Passes[0].End();
                effect.End();
            }
        }


        /// <summary>
        /// Set up the constants required to do a guassian blur on the bloom
        /// map.
        /// </summary>
        void SetBlurEffectParameters(float dx, float dy)
        {
            // Look up the sample weight and offset effect parameters.
            var weightsParameter = gaussianBlurEffect.Parameters["SampleWeights"];
            var offsetsParameter = gaussianBlurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            int sampleCount = weightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            if (sampleWeights.Length != sampleCount)
            {
                Array.Resize(ref sampleWeights, sampleCount);
                Array.Resize(ref sampleOffsets, sampleCount);
            }

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                var weight = ComputeGaussian(i + 1);

                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;
                
                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                var sampleOffset = i * 2 + 1.5f;

                var delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                // Dividing by the sum keeps the blur from brightening or darkening the image, and
                // the constant factor from ComputeGaussian cancels out here.
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }


        /// <summary>
        /// Computes a single sample weight for the gaussian blur filter.
        /// </summary>
        float ComputeGaussian(float n)
        {
            // The spread grows with BlurAmount and with the horizontal screen scale, so the blur
            // widens as the display is scaled up.
            var variance = Settings.BlurAmount * ScaleHelper.Scale(this).X;
            // Only the ratios between weights survive normalization: with variance 4, n = 1 and 2
            // give exp(-1/32) ≈ 0.97 and exp(-4/32) ≈ 0.88 of the centre weight.
            return (float)(1.0f / Math.Sqrt(2 * Math.PI * variance) *
                           Math.Exp(-(n * n) / (2 * variance * variance)));
        }


        #endregion
    }
}
