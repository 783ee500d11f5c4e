/*
 * Keeps a feedback blur over a full-screen image. The caller renders into the source target
 * exposed by Target. Draw runs the effect's Blur technique with that source and the previous
 * blurred result as inputs, writing into a second ping-pong target, and then swaps the pair so the
 * newest result becomes the previous one for the next frame. DrawTo shows the blurred result and
 * DrawSourceTo the unblurred source, both through the Draw technique. Clear resets the blur
 * history, and Scale and Sustain pass straight through to effect parameters.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon.Burn
{
    /// <summary>
    /// ぼかし管理クラス
    /// </summary>
    public class Blur : IDisposable
    {
        /// <summary>
        /// Releases the three render targets and the quad; the Effect is left alone, as the
        /// ContentManager that loaded it owns it.
        /// </summary>
        public void Dispose()
        {
            this.currentTarget.Dispose();
            this.blendTarget.Dispose();
            this.previousTarget.Dispose();

            this.quad.Dispose();
        }

        /// <summary>
        /// エフェクトを読み込み、レンダー ターゲットを作成する
        /// </summary>
        /// <param name="graphicsDevice"></param>
        /// <param name="content"></param>
        public Blur(GraphicsDevice graphicsDevice, ContentManager content)
        {
            this.graphicsDevice = graphicsDevice;

            this.effect = content.Load<Effect>("Burn/BurnEffect");

            this.projection = this.effect.Parameters["Projection"];
            this.inverseResolution = this.effect.Parameters["InverseResolution"];
            
            this.blurScale = this.effect.Parameters["BlurScale"];
            this.blurSustain = this.effect.Parameters["BlurSustain"];

            this.blur = this.effect.Techniques["Blur"];
            this.draw = this.effect.Techniques["Draw"];

            // All three targets take the viewport size at construction and keep it.
            // PreserveContents keeps a target's pixels while another target is bound, which the
            // blur needs, because previousTarget must still hold the last result when Draw reads
            // it back.
            this.previousTarget = new RenderTarget2D(
                graphicsDevice,
                graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height,
                1,
                SurfaceFormat.Color,
                RenderTargetUsage.PreserveContents);

            this.blendTarget = new RenderTarget2D(
                graphicsDevice,
                graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height,
                1,
                SurfaceFormat.Color,
                RenderTargetUsage.PreserveContents);

            this.currentTarget = new RenderTarget2D(
                graphicsDevice,
                graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height,
                1,
                SurfaceFormat.Color,
                RenderTargetUsage.PreserveContents);

            this.quad = new QuadFiller(graphicsDevice);
            
            this.baseTextureParameter = effect.Parameters["BaseTexture"];
            this.textureParameter = this.effect.Parameters["Texture"];

            // Only previousTarget is cleared to transparent black, so the first Draw blends
            // against an empty history.
            graphicsDevice.SetRenderTarget(0, this.previousTarget);
            graphicsDevice.Clear(Color.TransparentBlack);

            graphicsDevice.SetRenderTarget(0, this.blendTarget);

            graphicsDevice.SetRenderTarget(0, this.currentTarget);

            // Null rebinds the back buffer.
            graphicsDevice.SetRenderTarget(0, null);
        }

        /// <summary>
        /// クリアする
        /// </summary>
        /// <param name="color">色</param>
        public void Clear(Color color)
        {
            // Remembers the bound target so Clear leaves the caller's binding as it was. Only the
            // two ping-pong targets are cleared; the source in blendTarget keeps its contents.
            var boundTarget = this.graphicsDevice.GetRenderTarget(0);

            this.graphicsDevice.SetRenderTarget(0, this.currentTarget);
            this.graphicsDevice.Clear(color);

            this.graphicsDevice.SetRenderTarget(0, this.previousTarget);
            this.graphicsDevice.Clear(color);

            this.graphicsDevice.SetRenderTarget(0, (RenderTarget2D)boundTarget);
        }

        /// <summary>
        /// ぼかし エフェクトを適用する
        /// </summary>
        public void Draw()
        {
            projection.SetValue(Matrix.Identity);

            var boundTarget = this.graphicsDevice.GetRenderTarget(0);

            this.graphicsDevice.SetRenderTarget(0, this.currentTarget);

            // BaseTexture is the previous blurred frame and Texture is the newly rendered source,
            // so each output also depends on every earlier output through this feedback.
            this.baseTextureParameter.SetValue(this.previousTarget.GetTexture());
            this.textureParameter.SetValue(this.blendTarget.GetTexture());

            var texture = this.blendTarget.GetTexture();
            // One texel in texture coordinates: a 1280×720 target gives (1/1280, 1/720), about
            // (0.00078, 0.00139).
            this.inverseResolution.SetValue(new Vector2(1F / texture.Width, 1F / texture.Height));

            this.quad.Fill(this.effect, this.blur);

            this.graphicsDevice.SetRenderTarget(0, (RenderTarget2D)boundTarget);

            // After the swap, previousTarget holds the result just written, which DrawTo shows and
            // the next Draw reads. currentTarget holds the older frame and is overwritten next
            // time.
            SwapTarget();
        }
        
        public void DrawTo(RenderTarget2D destination)
        {
            // Binds destination and leaves it bound; null means the back buffer.
            this.graphicsDevice.SetRenderTarget(0, destination);

            this.textureParameter.SetValue(this.previousTarget.GetTexture());
            
            this.quad.Fill(this.effect, this.draw);
        }

        public void DrawSourceTo(RenderTarget2D destination)
        {
            this.graphicsDevice.SetRenderTarget(0, destination);

            // Same as DrawTo, but reads the source target instead of the blurred history.
            this.textureParameter.SetValue(this.blendTarget.GetTexture());

            this.quad.Fill(this.effect, this.draw);
        }

        /// <summary>
        /// Only the two references are exchanged and no pixels are copied, so two calls in a row
        /// restore the original pairing.
        /// </summary>
        public void SwapTarget()
        {
            var swap = this.previousTarget;
            this.previousTarget = this.currentTarget;
            this.currentTarget = swap;
        }

        private readonly GraphicsDevice graphicsDevice;
        private readonly Effect effect;
        private readonly QuadFiller quad;

        private readonly EffectParameter baseTextureParameter;
        private readonly EffectParameter textureParameter;

        private readonly RenderTarget2D blendTarget;

        /// <summary>
        /// Not readonly because SwapTarget exchanges these two.
        /// </summary>
        private RenderTarget2D previousTarget;
        private RenderTarget2D currentTarget;

        private readonly EffectParameter projection;
        private readonly EffectParameter inverseResolution;

        private readonly EffectTechnique blur;
        private readonly EffectTechnique draw;

        private readonly EffectParameter blurScale;
        private readonly EffectParameter blurSustain;

        /// <summary>
        /// The value is stored in the BlurScale effect parameter, not in this class; Sustain does
        /// the same with BlurSustain.
        /// </summary>
        public Single Scale
        {
            get
            {
                return this.blurScale.GetValueSingle();
            }
            set
            {
                this.blurScale.SetValue(value);
            }
        }

        public Single Sustain
        {
            get
            {
                return this.blurSustain.GetValueSingle();
            }
            set
            {
                this.blurSustain.SetValue(value);
            }
        }

        /// <summary>
        /// The source target: render the scene into it before calling Draw.
        /// </summary>
        public RenderTarget2D Target { get { return this.blendTarget; } }
    }
}
