/*
 * Vertex layout uploaded to the GPU for skinned meshes, with VertexElements describing each field
 * to the graphics device. The element offsets count in floats: Position 0, Tangent 12 bytes,
 * Binormal 24, Normal 36, TexCoord 48, Bone 56 and BoneWeight 60, for 64 bytes in total. Field
 * order must match these offsets.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace RALRORIO
{
	/// <summary>
	/// Defines a vertex for mesh display.
	/// </summary>
	public struct Vertex
	{
		public Vector3 Position;
		public Vector3 Tangent;
		public Vector3 Binormal;
		public Vector3 Normal;
		public Vector2 TexCoord;
		/// <summary>
		/// Byte4 packs four bone indices into four bytes, the size of one float. That is why
		/// BoneWeight sits only one float after it.
		/// </summary>
		public Byte4 Bone;
		public Single BoneWeight;

		/// <summary>
		/// Specifies what semantic elements make up a <see cref="Vertex"/>.
		/// </summary>
		public static readonly VertexElement[] VertexElements =
        {
            new VertexElement( 0, sizeof(float) * (0 + 0), VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0 ),
            new VertexElement( 0, sizeof(float) * (0 + 3), VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Tangent, 0 ),
            new VertexElement( 0, sizeof(float) * (0 + 6), VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Binormal, 0 ),
            new VertexElement( 0, sizeof(float) * (0 + 9), VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0 ),
			new VertexElement( 0, sizeof(float) * (0 + 12), VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0 ),
            new VertexElement( 0, sizeof(float) * (0 + 14), VertexElementFormat.Byte4, VertexElementMethod.Default, VertexElementUsage.BlendIndices, 0 ),
			new VertexElement( 0, sizeof(float) * (0 + 15), VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.BlendWeight, 0 ),
        };
	}
}
