/*
 * Draws a textured rectangle as a four-vertex triangle strip. It can cover the whole clip space or
 * a given rectangle, and can run inside every pass of an effect's current technique. The
 * declaration made in the constructor is set before each draw and released by Dispose.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Framework;

namespace ExponentialShadowMap
{
	class QuadFiller : IDisposable
	{
		private readonly GraphicsDevice graphicsDevice;
		private readonly VertexDeclaration declaration;

		/// <summary>
		/// Clip-space corners from -1 to +1 in strip order: top-left, top-right, bottom-left,
		/// bottom-right. Texture coordinate (0,0) is at the top-left, so the image is not flipped.
		/// </summary>
		readonly VertexPositionTexture[] vertices = new[]
		{
			new VertexPositionTexture(new Vector3(-1, +1, 0), new Vector2(0, 0)),
			new VertexPositionTexture(new Vector3(+1, +1, 0), new Vector2(1, 0)),
			new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 1)),
			new VertexPositionTexture(new Vector3(+1, -1, 0), new Vector2(1, 1))
		};

		public QuadFiller(GraphicsDevice graphicsDevice)
		{
			this.graphicsDevice = graphicsDevice;
			declaration = new VertexDeclaration(graphicsDevice, VertexPositionTexture.VertexElements);
		}

		public void Dispose()
		{
			declaration.Dispose();
		}

		public void Fill(Effect effect)
		{
			effect.Begin();
			foreach (EffectPass p in effect.CurrentTechnique.Passes())
			{
				p.Begin();
				Fill();
				p.End();
			}
			effect.End();
		}

		public void Fill()
		{
			graphicsDevice.VertexDeclaration = declaration;
			graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, 2);
		}

		public void Fill(Effect effect, float x0, float y0, float x1, float y1)
		{
			// SaveState makes End restore the device state that the passes changed, so this
			// overlay does not disturb later drawing.
			effect.Begin(SaveStateMode.SaveState);
			foreach (EffectPass p in effect.CurrentTechnique.Passes())
			{
				p.Begin();
				Fill(x0, y0, x1, y1);
				p.End();
			}
			effect.End();
		}

		public void Fill(float x0, float y0, float x1, float y1)
		{
			// y1 is the top edge and takes texture row 0, matching the orientation of the
			// full-screen quad.
			VertexPositionTexture[] vertices =
			{
				new VertexPositionTexture(new Vector3(x0, y1, 0), new Vector2(0, 0)),
				new VertexPositionTexture(new Vector3(x1, y1, 0), new Vector2(1, 0)),
				new VertexPositionTexture(new Vector3(x0, y0, 0), new Vector2(0, 1)),
				new VertexPositionTexture(new Vector3(x1, y0, 0), new Vector2(1, 1))
			};

			graphicsDevice.VertexDeclaration = declaration;
			graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, 2);
		}
	}
}
