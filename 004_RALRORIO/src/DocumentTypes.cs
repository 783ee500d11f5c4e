/*
 * The parts of a model that Document reads from its XML file. DesignVertex and FaceVertex are
 * classes because Document.Mesh.ComputeTangentFrame adds to them and writes to them through the
 * references its lists hold.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace RALRORIO
{
	/// <summary>
	/// Document.ReadMaterials assigns every field before adding one, so no other field may be added.
	/// Texture, Normal and Opacity are file names.
	/// </summary>
	public struct Material
	{
		public string Name;
		public string Texture;
		public string Opacity;
		public string Normal;
		public Vector3 DiffuseColor;
		public Vector3 EmissiveColor;
		public Vector3 SpecularColor;
		public float SpecularPower;
	}

	/// <summary>
	/// A shared position with its skinning: four indices into the bone list and the weight of Bone0.
	/// </summary>
	public class DesignVertex
	{
		public Vector3 Position;
		public Vector3 Tangent;
		public Vector3 Binormal;
		public byte Bone0;
		public byte Bone1;
		public byte Bone2;
		public byte Bone3;
		public float BoneWeight;
	}

	/// <summary>
	/// One corner of a face: an index into its mesh's vertex list with the corner's own normal,
	/// texture coordinate and tangent frame.
	/// </summary>
	public class FaceVertex
	{
		public int Vertex;
		public Vector3 Normal;
		public Vector3 Tangent;
		public Vector3 Binormal;
		public Vector2 TexCoord;
	}

	/// <summary>
	/// A polygon: Material indexes the document's material list.
	/// </summary>
	public class Face
	{
		public int Material;
		public List<FaceVertex> Vertices;
	}
}
