/*
 * The XML model as the game loads it: its ContentManager builds one through the constructor that
 * takes the file's path, and ToModel turns it into a SkinModel that can be animated and drawn.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace RALRORIO.XModel
{
	public class XModelDocument : Document
	{
		public XModelDocument()
		{
		}

		public XModelDocument( string fileName )
			: base( fileName )
		{
		}

		/// <summary>
		/// Each material gets its own copy of the effect "SkinnedModel" found in directory, and with
		/// loadTextures its Texture and Normal files are loaded from directory as well. The Bones of
		/// the model link this document's Bone objects, so a document is turned into one model.
		/// </summary>
		public SkinModel ToModel( GraphicsDevice graphicsDevice, string directory, ContentManager content, bool loadTextures )
		{
			var model = new SkinModel( graphicsDevice );

			model.Bones = new Bones( Bones );
			model.Animations = Animations;
			model.Effects = new List<SkinEffect>();

			var effect = content.Load<Effect>( directory + "/SkinnedModel" );

			foreach ( var material in Materials )
			{
				var skinEffect = new SkinEffect( effect.Clone( graphicsDevice ) );

				skinEffect.Material = material;
				skinEffect.DiffuseColor = material.DiffuseColor;
				skinEffect.EmissiveColor = material.EmissiveColor;
				skinEffect.SpecularColor = material.SpecularColor;
				skinEffect.SpecularPower = material.SpecularPower;

				if ( loadTextures )
				{
					if ( !string.IsNullOrEmpty( material.Texture ) )
						skinEffect.Texture = content.Load<Texture2D>( directory + "/" + material.Texture );
					if ( !string.IsNullOrEmpty( material.Normal ) )
						skinEffect.NormalTexture = content.Load<Texture2D>( directory + "/" + material.Normal );
				}

				model.Effects.Add( skinEffect );
			}

			foreach ( var mesh in Meshes )
			{
				model.Meshes.Add( ToMesh( graphicsDevice, mesh, model.Effects ) );
			}

			return model;
		}

		/// <summary>
		/// Gives every face corner its own vertex, and gathers the faces of each material into one
		/// part. A polygon becomes a fan of triangles in its corner order, so the order (clockwise
		/// from the front, as SkinModel culls counter-clockwise faces) is kept.
		/// </summary>
		static RALRORIO.Mesh ToMesh( GraphicsDevice graphicsDevice, Document.Mesh source, List<SkinEffect> effects )
		{
			var mesh = new RALRORIO.Mesh();
			mesh.Name = source.Name;

			var vertices = new List<Vertex>();
			var indices = new List<int>();

			for ( int materialIndex = 0; materialIndex < effects.Count; materialIndex++ )
			{
				var part = new MeshPart();
				part.VertexStart = vertices.Count;
				part.IndexStart = indices.Count;

				foreach ( var face in source.Faces )
				{
					if ( face.Material != materialIndex )
						continue;

					int first = vertices.Count;

					foreach ( var corner in face.Vertices )
					{
						DesignVertex v = source.Vertices[corner.Vertex];
						Vertex vertex;

						vertex.Position = v.Position;
						vertex.Tangent = corner.Tangent;
						vertex.Binormal = corner.Binormal;
						vertex.Normal = corner.Normal;
						vertex.TexCoord = corner.TexCoord;
						vertex.Bone = new Byte4( v.Bone0, v.Bone1, v.Bone2, v.Bone3 );
						vertex.BoneWeight = v.BoneWeight;

						vertices.Add( vertex );
					}

					for ( int i = 2; i < face.Vertices.Count; i++ )
					{
						indices.Add( first );
						indices.Add( first + i - 1 );
						indices.Add( first + i );
					}
				}

				part.VertexCount = vertices.Count - part.VertexStart;
				part.IndexCount = indices.Count - part.IndexStart;

				if ( part.IndexCount > 0 )
				{
					part.Name = effects[materialIndex].Material.Name;
					part.Effect = effects[materialIndex];
					mesh.Parts.Add( part );
				}
			}

			mesh.Vertices = vertices.ToArray();
			mesh.Indices = indices.ToArray();
			mesh.Buffer = new MeshBuffer( graphicsDevice, mesh );

			return mesh;
		}
	}
}
