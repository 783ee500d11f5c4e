/*
 * Gives the per-axis factor from the 1280×720 design size to the current viewport: a 1920×1080
 * viewport gives (1.5, 1.5), and 800×600 gives (0.625, about 0.833). Both overloads compute the
 * same value, one through a component's device.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon
{
    public static class ScaleHelper
    {
        public const int Width = 1280;
        public const int Height = 720;
        public static Vector2 Scale(DrawableGameComponent component)
        {
            Viewport viewport = component.GraphicsDevice.Viewport;
            return new Vector2((float)viewport.Width / Width, (float)viewport.Height / Height);
        }
        public static Vector2 Scale(GraphicsDevice graphicsDevice)
        {
            Viewport viewport = graphicsDevice.Viewport;
            return new Vector2((float)viewport.Width / Width, (float)viewport.Height / Height);
        }
    }
}
