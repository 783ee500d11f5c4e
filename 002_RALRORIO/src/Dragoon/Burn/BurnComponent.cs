using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Dragoon.Burn;

namespace RALRORIO.Dragoon.Burn
{
    #region Компонент отвечает за команды отрисовки и обновления эффекта

    internal class BurnComponent : DrawableGameComponent
    {
        public Burn burn;
        public Blur blur;

        #region Конструктор

        public BurnComponent(Game game)
            : base(game)
        {
        }

        #endregion

        #region Переопределяем обработку события LoadContent

        /// <summary>
        /// Регистрируем операции по подготовке компонента к выполнению (загрузка ресурсов)
        /// </summary>
        protected override void LoadContent()
        {
            burn = new Burn(GraphicsDevice, Game.Content);
            blur = new Blur(GraphicsDevice, Game.Content);
            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            burn.Dispose();
            blur.Dispose();
            base.UnloadContent();
        }
        #endregion

        #region Активность компонента

        /// <summary>
        /// Интенсивность выжигания на целевой поверхности
        /// </summary>
        private float transit;

        /// <summary>
        /// Интенсивность на целевой поверхности
        /// </summary>
        public float Transit
        {
            get { return transit; }
            set
            {
                if (transit != value)
                {
                    transit = value;
                    burn.Intensity = transit;
                }
            }
        }

        /// <summary>
        /// Как быстро компонент выполнит свою работу
        /// </summary>
        public float TransitVelocity;
        #endregion

        #region Обработка события Update

        /// <summary>
        /// Обновляем компонент, сдвигая интенсивность выжигания. Если она равна 0f,
        /// то компонент ничего не рисует, и неактивен.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // сдвиг интенсивности
            this.Transit = MathHelper.Clamp(transit + TransitVelocity, 0, 1);
            // и обновление эффекта выжигания
            burn.Update();
            //  свойства компонента обновлены
            base.Update(gameTime);
        }
        #endregion

        #region Обработка команды Draw

        /// <summary>
        /// Переключается на внеэкранную поверхность
        /// </summary>
        public void BeginDraw()
        {
            //  все графические были переключены на рисование в оффскрин рендер таргет
            GraphicsDevice.SetRenderTarget(0, blur.Target);
            GraphicsDevice.Clear(ClearOptions.DepthBuffer | ClearOptions.Target, Color.TransparentBlack, 1, 0);
        }

        /// <summary>
        /// Завершает отрисовку эффекта
        /// </summary>
        public void EndDraw()
        {
            //  рисуем эффект выжигания в оффскрин-рендер-таргет
            burn.Draw();
            //  размываем поверхность - получаем тень от рисунка эффекта
            blur.Draw();
            //  выводим отрисованные данные на экран
            this.blur.DrawTo(null);
        }

        /// <summary>
        /// Рисование меняется, если есть активность на поверхности
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // рисуем только если активен компонент эффекта
            if (this.Transit > 0f) BeginDraw();
            //  переключились на рисование и в оффскрин рендер таргет
            base.Draw(gameTime);
        }
        #endregion
    }

    #endregion
}
