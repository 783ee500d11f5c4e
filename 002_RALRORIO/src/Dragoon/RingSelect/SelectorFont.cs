/*
 * Declares a text-drawing abstraction that draws and measures a string or StringBuilder at a scale
 * factor, with Begin and End methods alongside.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon.RingSelect;

internal interface SelectorFont
{
    void Begin();

    void DrawString(string text, Vector2 location, Color color, float scale);

    void DrawString(System.Text.StringBuilder text, Vector2 location, Color color, float scale);

    /// <summary>
    /// Measures text using the same scale argument that DrawString takes.
    /// </summary>
    Vector2 MeasureString(string text, float scale);

    Vector2 MeasureString(System.Text.StringBuilder text, float scale);

    void End();
}
