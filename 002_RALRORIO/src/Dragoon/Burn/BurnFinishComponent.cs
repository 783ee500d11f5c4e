using Microsoft.Xna.Framework;

namespace RALRORIO.Dragoon.Burn
{
    /// <summary>
    /// Компонент необходим для того, чтобы потребить уже отрисованную графику.
    /// Если последний компонент не отрисует экран, то XNA выдаст Warning:
    /// "Contents of the current rendertarget have been discarded."
    /// В нашем случае этот компонент последний в компонентной модели игры.
    /// </summary>
    internal class BurnFinishComponent : DrawableGameComponent
    {
        private readonly BurnComponent burn;

        /// <summary>
        /// Создать компонент
        /// </summary>
        /// <param name="burn"></param>
        public BurnFinishComponent(BurnComponent burn) : base(burn.Game)
        {
            this.burn = burn;
        }

        #region Обработка события Draw

        /// <summary>
        /// Нарисовать компонент
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // рисуем только если активен компонент эффекта
            if (burn.Transit > 0f) burn.EndDraw();
            base.Draw(gameTime);
        }

        #endregion
    }
}
