/*
 * Draws a screen-covering quad, or an arbitrary clip-space rectangle, as a two-triangle strip of
 * VertexPositionTexture vertices. The overloads taking an effect begin it, run each pass and draw
 * the quad inside that pass. The overloads without an effect only set the vertex declaration and
 * draw, so they need an effect pass already begun by the caller.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Framework;

namespace RALRORIO.Dragoon.Burn
{
    /// <summary>
    /// Заполнение экрана полноэкранным квадратом
    /// </summary>
    internal class QuadFiller : IDisposable
    {
        private readonly GraphicsDevice graphicsDevice;
        /// <summary>
        /// Built once here and assigned to the device before every draw, since other code may leave
        /// a different declaration on the device.
        /// </summary>
        private readonly VertexDeclaration declaration;

        /// <summary>
        /// Вершины для перемещения информации
        /// </summary>
        private readonly VertexPositionTexture[] vertices = new[]
                                                                  {
                                                                      // левая верхняя
                                                                      new VertexPositionTexture(new Vector3(-1, 1, 0), new Vector2(0, 0)),
                                                                      // верхняя правая
                                                                      new VertexPositionTexture(new Vector3(1, 1, 0), new Vector2(1, 0)),
                                                                      // нижняя левая
                                                                      new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 1)),
                                                                      // нижняя правая
                                                                      new VertexPositionTexture(new Vector3(1, -1, 0), new Vector2(1, 1))
                                                                  };

        public QuadFiller(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            // The element layout comes from VertexPositionTexture, matching both vertex arrays
            // drawn by this class.
            this.declaration = new VertexDeclaration(graphicsDevice, VertexPositionTexture.VertexElements);
        }

        /// <summary>
        /// Уничтожить объект
        /// </summary>
        public void Dispose()
        {
            declaration.Dispose();
        }

        /// <summary>
        /// Заполнить текущий рендер таргет графическим эффектом
        /// </summary>
        /// <param name="effect"></param>
        public void Fill(Effect effect)
        {
            // Reuses the effect's current technique; the overload below then reassigns
            // CurrentTechnique to the same value.
            Fill(effect, effect.CurrentTechnique);
        }

        /// <summary>
        /// Заполнить текущий рендер таргет графическим эффектом и определенной техникой
        /// </summary>
        /// <param name="effect"></param>
        /// <param name="technique"></param>
        public void Fill(Effect effect, EffectTechnique technique)
        {
            // The assignment persists after the call, so the effect keeps this technique for later
            // users of it.
            effect.CurrentTechnique = technique;
            // SaveState has Begin capture the device render states and End restore them, so states
            // set by the passes do not leak into later drawing.
            effect.Begin(SaveStateMode.SaveState);
            foreach (var pass in RALRORIO.Framework.Helper.Passes(technique))
            {
                pass.Begin();
                // Each pass draws the same quad once between its Begin and End.
                Fill();
                pass.End();
            }
            effect.End();
        }

        /// <summary>
        /// The fixed vertices run top-left, top-right, bottom-left, bottom-right, from (-1,1) to
        /// (1,-1) in clip space with texture coordinates (0,0) to (1,1), so a strip of 2 primitives
        /// covers the whole target.
        /// </summary>
        public void Fill()
        {
            graphicsDevice.VertexDeclaration = declaration;
            graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, 2);
        }

        /// <summary>
        /// Заполнить текущий рендер таргет графическим эффектом
        /// </summary>
        /// <param name="effect"></param>
        public void Fill(Effect effect, float x0, float y0, float x1, float y1)
        {
            // Unlike the technique overload, this one keeps the effect's current technique and
            // calls Begin without a save-state mode.
            effect.Begin();
            foreach (var pass in RALRORIO.Framework.Helper.Passes(effect.CurrentTechnique))
            {
                pass.Begin();
                Fill(x0, y0, x1, y1);
                pass.End();
            }
            effect.End();
        }

        /// <summary>
        /// X0 and x1 are the left and right edges and y1 and y0 the top and bottom edges in clip
        /// space; Fill(0, 0, 1, 1) covers the upper-right quarter of the target with the full
        /// texture stretched over it.
        /// </summary>
        public void Fill(float x0, float y0, float x1, float y1)
        {
            // A new array is built on every call because the corners change with the arguments.
            VertexPositionTexture[] vertices = new[]
                                                              {
                                                                  // левая верхняя
                                                                  new VertexPositionTexture(new Vector3(x0, y1, 0), new Vector2(0, 0)),
                                                                  // верхняя правая
                                                                  new VertexPositionTexture(new Vector3(x1, y1, 0), new Vector2(1, 0)),
                                                                  // нижняя левая
                                                                  new VertexPositionTexture(new Vector3(x0, y0, 0), new Vector2(0, 1)),
                                                                  // нижняя правая
                                                                  new VertexPositionTexture(new Vector3(x1, y0, 0), new Vector2(1, 1))
                                                              };
            // Set again here because this overload can be called directly, without either effect
            // overload.
            graphicsDevice.VertexDeclaration = declaration;
            graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, 2);
        }
    }
}
