/*
 * Draws a square grid of lines centered on the origin through a VectorGraphics batch, using this
 * camera's matrices. Each call draws 2 * Bounds + 1 vertical and as many horizontal lines at z =
 * 1, each running from -Bounds to Bounds and scaled per axis by gridSize, so Bounds 40 gives 81
 * each way.
 */
using System;
using RALRORIO.Sphynx;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Sphynx
{
    class GridDisplay
    {
        readonly VectorGraphics graphics;
        readonly Camera camera;
        public GridDisplay(VectorGraphics graphics, Camera camera)
        {
            this.graphics = graphics;
            this.camera = camera;
            graphics.Camera = camera;
        }
        /// <summary>
        /// Alpha per line, picked by the line's absolute index modulo the table length: x = 9 uses
        /// table[1].
        /// </summary>
        static readonly float[] table = new float[]
{
0.95f,
0.125f,
0.25f,
0.125f,
0.5f,
0.125f,
0.25f,
0.125f
};
        private Color color = new Color(200, 200, 200, 50);
        public int Bounds = 40;
        public void Draw(Vector3 gridSize)
        {
            // Set again on every draw so the grid uses this camera even if other code changed the
            // batch's camera.
            graphics.Camera = camera;
            graphics.Begin();

            Vector3 a = new Vector3(0, -Bounds, 1);
            Vector3 b = new Vector3(0, Bounds, 1);
            var l = table.Length;
            for (int x = -Bounds; x <= Bounds; x++)
            {
                a.X = x;
                b.X = x;
                var c = new Color(color, table[Math.Abs(x) % l]);
                graphics.DrawLine(a * gridSize,
                    c,
                    b * gridSize,
                    c);
            }
            a.X = -Bounds;
            b.X = Bounds;
            for (int y = -Bounds; y <= Bounds; y++)
            {
                a.Y = y;
                b.Y = y;
                var c = new Color(color, table[Math.Abs(y) % l]);
                graphics.DrawLine(a * gridSize,
                    c,
                    b * gridSize,
                    c);
            }

            graphics.End();
        }
    }
}
