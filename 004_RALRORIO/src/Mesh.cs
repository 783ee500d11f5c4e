/*
 * Renderable mesh that holds vertex and index arrays split into parts. MeshBuffer uploads those
 * arrays into GPU vertex and index buffers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO
{
	public class Mesh
	{
		public string Name;
		public Vertex[] Vertices;
		public int[] Indices;

		public MeshBuffer Buffer;

		public bool Visible = true;

		public override string ToString()
		{
			return string.Format( "Name={0}, Parts={1}", Name, Parts.Count );
		}

		public List<MeshPart> Parts = new List<MeshPart>();
	}

	public class MeshBuffer : IDisposable
	{
		public VertexBuffer VertexBuffer;
		public IndexBuffer IndexBuffer;

		public MeshBuffer( GraphicsDevice graphicsDevice, Mesh mesh )
		{
			// Buffer sizes come from the array lengths, so Vertices and Indices must be filled
			// before this constructor runs.
			VertexBuffer = new VertexBuffer( graphicsDevice, typeof( Vertex ), mesh.Vertices.Length, BufferUsage.WriteOnly );
			VertexBuffer.SetData( mesh.Vertices );

			// typeof(int) gives a 32-bit index buffer.
			IndexBuffer = new IndexBuffer( graphicsDevice, typeof( int ), mesh.Indices.Length, BufferUsage.WriteOnly );
			IndexBuffer.SetData( mesh.Indices );
		}

		public void Dispose()
		{
			// Releases both GPU buffers; neither can be drawn from afterwards.
			VertexBuffer.Dispose();
			IndexBuffer.Dispose();
		}
	}
}
