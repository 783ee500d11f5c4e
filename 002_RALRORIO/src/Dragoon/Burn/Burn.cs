/*
 * Wraps a full-screen burn shader: the constructor loads the effect and burn pattern texture from
 * the ContentManager and caches the parameter and technique handles it needs. Update advances the
 * shader's Time by a fixed step, the Intensity property reads and writes the effect parameter
 * directly, and Draw sets projection and texture before filling whatever render target is current
 * through a QuadFiller.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon.Burn
{
    public class Burn : IDisposable
    {
        private readonly GraphicsDevice graphicsDevice;
        //  шаблон выжигания
        private readonly Texture2D texture;
        //  графический эффект
        private readonly Effect effect;
        // сила эффекта
        private readonly EffectParameter intensity;
        // общее время
        private readonly EffectParameter timeParameter;
        // матрица проекция
        private readonly EffectParameter projectionParameter;
        // текстура
        private readonly EffectParameter textureParameter;
        // техника прожигания
        private readonly EffectTechnique burn;
        //  заполнитель экрана
        private readonly QuadFiller quad;

        // общее время эффекта
        private float time;

        #region Реализация интерфейса IDisposable

        /// <summary>
        /// Уничтожить компонент
        /// </summary>
        public void Dispose()
        {
            // The effect and texture were loaded through the ContentManager given to the
            // constructor; only the QuadFiller created here is disposed.
            quad.Dispose();
        }

        #endregion

        #region Конструктор

        /// <summary>
        /// Создать компонент
        /// </summary>
        /// <param name="graphicsDevice"></param>
        /// <param name="content"></param>
        public Burn(GraphicsDevice graphicsDevice, ContentManager content)
        {
            this.graphicsDevice = graphicsDevice;
            // The asset path and the parameter and technique names below must match those defined
            // in the effect file.
            this.effect = content.Load<Effect>("Burn/BurnEffect");
            this.intensity = effect.Parameters["Intensity"];
            this.projectionParameter = effect.Parameters["Projection"];
            this.textureParameter = effect.Parameters["Texture"];
            this.timeParameter = effect.Parameters["Time"];
            this.burn = effect.Techniques["Burn"];
            this.texture = content.Load<Texture2D>("Burn/Burn");
            this.quad = new QuadFiller(graphicsDevice);
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Интенсивность выжигания на целевой поверхности
        /// </summary>
        public float Intensity
        {
            // No backing field exists, so the effect parameter is the only store of the intensity
            // value.
            get { return intensity.GetValueSingle(); }
            set { intensity.SetValue(value); }
        }

        #endregion

        #region Обработка события Update

        /// <summary>
        /// Обновить состояние компонента
        /// </summary>
        public void Update()
        {
            // The step is fixed per call rather than taken from elapsed game time, so the effect
            // runs faster at higher update rates; after 60 calls Time is 0.6.
            time += 0.01f;
            timeParameter.SetValue(time);
        }

        #endregion

        #region Обработка события Draw

        /// <summary>
        /// нарисовать компонент
        /// </summary>
        public void Draw()
        {
            // Recomputed on every draw so a changed viewport is picked up; for an 800x600 viewport
            // the Y scale is 800/600 ≈ 1.333.
            projectionParameter.SetValue(Matrix.CreateScale(1, graphicsDevice.Viewport.AspectRatio, 1));
            textureParameter.SetValue(texture);
            // Draws into whichever render target the caller has set, using the technique cached in
            // the constructor.
            quad.Fill(effect, burn);
        }

        #endregion
    }
}
