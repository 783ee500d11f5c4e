/*
 * Adapts CustomSpriteFont to SelectorFont. Each requested scale is multiplied by ScaleHelper.Scale
 * for the font's device, for drawing and measuring alike, so measured sizes match drawn text.
 * Begin and End do nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon.RingSelect
{
	internal class CustomSelectorFont : SelectorFont
	{
		public CustomSpriteFont Font;

		public void Begin()
		{
		}

		public void DrawString(String text, Vector2 location, Color color, Single scale)
		{
			var actual = ScaleHelper.Scale(Font.GraphicsDevice);
			// Example: a device scale of (1.5, 1.5) with scale 2 gives (3, 3).
			Vector2.Multiply(ref actual, scale, out actual);
			Font.DrawString(text, location, color, actual);
		}
		
		public void DrawString(System.Text.StringBuilder text, Vector2 location, Color color, Single scale)
		{
			var actual = ScaleHelper.Scale(Font.GraphicsDevice);
			Vector2.Multiply(ref actual, scale, out actual);
			Font.DrawString(text, location, color, actual);
		}

		public Vector2 MeasureString(String text, Single scale)
		{
			var actual = ScaleHelper.Scale(Font.GraphicsDevice);
			Vector2.Multiply(ref actual, scale, out actual);
			return Font.MeasureString(text, actual);
		}

		public Vector2 MeasureString(System.Text.StringBuilder text, Single scale)
		{
			var actual = ScaleHelper.Scale(Font.GraphicsDevice);
			Vector2.Multiply(ref actual, scale, out actual);
			return Font.MeasureString(text, actual);
		}
        
        public void End()
        {
        }
	}
}
