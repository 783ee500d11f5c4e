/*
 * Draws the scene with volumetric smoke in three stages each frame. A depth texture is built from
 * a far-plane fill plus the scene's depth, then particles are drawn into an offscreen target while
 * sampling that depth. The result is composited over the scene's colour with a fog pass on the
 * original target. Both offscreen targets match the back buffer and are rebuilt on every device
 * reset. Update copies World, View and Projection to the particles and scene only in Play, so
 * matrix changes appear after the next Update.
 */
namespace RALRORIO.VolumetricSmoke
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using RALRORIO.Dragoon;

    internal class SmokeRenderer
    {
        private readonly GraphicsDevice graphicsDevice;
        private readonly BillboardBatch billboardBatch;
        private readonly SpriteBatch spriteBatch;
        private readonly ParticleBatch particleBatch;
        private readonly Effect effect;
        private readonly Texture2D texture;
        private RenderTarget2D target;
        private RenderTarget2D depthTarget;
        private readonly ISceneRenderer sceneRenderer;
        private EffectPass farPass;
        private EffectPass fogPass;
        private EffectParameter viewportSize;
        private Property<GameState> state;

        public Matrix World;
        public Matrix View;
        public Matrix Projection;

        public SmokeRenderer(GraphicsDevice graphicsDevice, ContentManager content, ISceneRenderer sceneRenderer, Property<GameState> state)
        {
            this.graphicsDevice = graphicsDevice;
            this.sceneRenderer = sceneRenderer;
            this.state = state;
            this.spriteBatch = new SpriteBatch(graphicsDevice);

            this.effect = content.Load<Effect>("Smoke/BillboardBatch");
            this.farPass = effect.CurrentTechnique.Passes["Far"];
            this.fogPass = effect.CurrentTechnique.Passes["Fog"];
            this.viewportSize = effect.Parameters["ViewportSize"];

            // A 1 by 1 white texture that sprite drawing stretches over the viewport, so the far
            // pass covers every pixel.
            this.texture = new Texture2D(graphicsDevice, 1, 1, 1, TextureUsage.None, SurfaceFormat.Color);
            texture.SetData(new[] { Color.White });

            this.billboardBatch = new BillboardBatch(graphicsDevice, content);
            this.particleBatch = new ParticleBatch(billboardBatch, content);

            this.graphicsDevice.DeviceReset += new EventHandler(graphicsDevice_DeviceReset);
            this.graphicsDevice.DeviceLost += new EventHandler(graphicsDevice_DeviceLost);
            // Calling the reset handler here creates the targets the first time; DeviceLost
            // disposes them until the next reset.
            this.graphicsDevice_DeviceReset(this, EventArgs.Empty);
        }

        private void graphicsDevice_DeviceLost(object sender, EventArgs e)
        {
            if (target != null)
            {
                target.Dispose();
            }

            if (depthTarget != null)
            {
                depthTarget.Dispose();
            }
        }

        private void graphicsDevice_DeviceReset(object sender, EventArgs e)
        {
            PresentationParameters pp = graphicsDevice.PresentationParameters;

            this.target = new RenderTarget2D(
                graphicsDevice,
                pp.BackBufferWidth,
                pp.BackBufferHeight,
                1,
                SurfaceFormat.Color,
                pp.MultiSampleType,
                pp.MultiSampleQuality,
                RenderTargetUsage.PreserveContents);

            // Depth goes into a two-channel 16-bit float target rather than the colour format.
            this.depthTarget = new RenderTarget2D(
                graphicsDevice,
                pp.BackBufferWidth,
                pp.BackBufferHeight,
                1,
                SurfaceFormat.HalfVector2,
                pp.MultiSampleType,
                pp.MultiSampleQuality,
                RenderTargetUsage.PreserveContents);
        }

        public ParticleBatch Particles
        {
            get
            {
                return particleBatch;
            }
        }

        public void Update(GameTime gameTime)
        {
            // Outside Play, particles freeze and no matrices are passed on.
            if (state.Value == GameState.Play)
            {
                particleBatch.Update();
                particleBatch.World = World;
                particleBatch.View = View;
                particleBatch.Projection = Projection;

                sceneRenderer.World = World;
                sceneRenderer.View = View;
                sceneRenderer.Projection = Projection;
            }
        }

        public void Draw(GameTime gameTime)
        {
            this.DrawSmoke();
        }

        public void DrawSmoke()
        {
            // The current target, or null for the back buffer, is kept so the final pass can
            // restore it.
            RenderTarget2D oldRenderTarget = (RenderTarget2D)graphicsDevice.GetRenderTarget(0);
            Rectangle viewportRectangle = new Rectangle(0, 0, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height);

            // Only depth is cleared; the colour of the current target is left as it is.
            graphicsDevice.Clear(ClearOptions.DepthBuffer, Color.White, 1.0f, 0);

            // Far plane effect.
            graphicsDevice.RenderState.DepthBufferEnable = false;
            graphicsDevice.RenderState.DepthBufferWriteEnable = false;
            // Sampler 1 is emptied before depthTarget becomes the render target, since one texture
            // cannot be read and written at once.
            graphicsDevice.Textures[1] = null;
            graphicsDevice.SetRenderTarget(0, depthTarget);
            // SaveState makes End put back the render states that the effect pass changes.
            this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            // ViewportSize is set before the pass begins, so the shader sees the current size.
            viewportSize.SetValue(new Vector2(graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height));
            this.effect.Begin();
            this.farPass.Begin();
            spriteBatch.Draw(this.texture, viewportRectangle, null, Color.White);
            this.farPass.End();
            this.effect.End();
            spriteBatch.End();

            graphicsDevice.RenderState.DepthBufferEnable = true;
            graphicsDevice.RenderState.DepthBufferWriteEnable = true;

            // A null sceneRenderer leaves only the far-plane fill in the depth texture.
            if (sceneRenderer != null)
            {
                sceneRenderer.DrawDepth();
            }

            // Compose scene.
            graphicsDevice.SetRenderTarget(0, this.target);
            // Switching targets first lets GetTexture return the depth just drawn.
            Texture2D depthBuffer = this.depthTarget.GetTexture();

            // Clearing to transparent black leaves alpha only where particles land.
            graphicsDevice.Clear(Color.TransparentBlack);
            graphicsDevice.Textures[1] = depthBuffer;
            particleBatch.Draw();
            // Sampler 1 is cleared again before the target changes.
            graphicsDevice.Textures[1] = null;
            graphicsDevice.RenderState.DepthBufferWriteEnable = true;

            // Fog effect.
            graphicsDevice.SetRenderTarget(0, oldRenderTarget);
            Texture2D smokeTexture = this.target.GetTexture();

            // Background
            graphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.DarkBlue, 1.0f, 0);
            // After the dark blue clear, the scene's colour forms the background under the smoke.
            if (sceneRenderer != null)
            {
                sceneRenderer.DrawColor();
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            // The fog pass draws the smoke texture across the viewport with the depth texture
            // bound to sampler 1 again.
            graphicsDevice.Textures[1] = depthBuffer;
            viewportSize.SetValue(new Vector2(graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height));
            this.effect.Begin();
            this.fogPass.Begin();
            spriteBatch.Draw(smokeTexture, viewportRectangle, null, Color.White);
            this.fogPass.End();
            this.effect.End();
            spriteBatch.End();
        }
    }
}
