/*
 * Loads a model from an XML file with a Model root into lists of materials, meshes, animations and
 * bones, and writes those lists back out through Save. Reading goes one level at a time. Each mesh
 * is read as shared vertices plus polygon faces whose corners point into that vertex list, and its
 * tangent frame is computed as soon as its faces are read. Animations are read as named sets of
 * per-bone keyframe tracks. The Write methods build the matching element tree under a new Model
 * root, one method per level.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using RALRORIO.Framework;

namespace RALRORIO
{
	public class Document
	{
		public List<Mesh> Meshes = new List<Mesh>();
		public List<Material> Materials = new List<Material>();
		public Animations Animations;
		public List<Bone> Bones = new List<Bone>();


		/// <summary>
		/// Reads each child of the Vertices element as one DesignVertex. Only the first component
		/// of BoneWeight is kept, so a vertex carries four bone indices but a single weight.
		/// </summary>
		List<DesignVertex> ReadVertices( XmlElement _mesh )
		{
			var _vertices = _mesh["Vertices"];
			var vertices = new List<DesignVertex>();

			DesignVertex v;
			Vector4 boneWeight;

			foreach ( XmlElement _vertex in _vertices )
			{
				v = new DesignVertex();

				v.Position = Helper.ReadAsVector3( _vertex, "Position" );
				Helper.Read( _vertex, "BoneIndex", out v.Bone0, out v.Bone1, out v.Bone2, out v.Bone3 );

				boneWeight = Helper.ReadAsVector4( _vertex, "BoneWeight" );
				// An all-zero weight is turned into full weight on Bone0. For example, (0,0,0,0)
				// gives 1.0, while (0.7,0.3,0,0) gives 0.7.
				if ( boneWeight.LengthSquared() == 0.0f )
				{
					v.BoneWeight = 1.0f;
				}
				else
				{
					v.BoneWeight = boneWeight.X;
				}

				vertices.Add( v );
			}

			return vertices;
		}

		/// <summary>
		/// Each child of a face is one corner: an index into the mesh's vertex list plus the
		/// corner's own normal and texture coordinate. This lets one position carry different
		/// normals and UVs on different faces.
		/// </summary>
		List<FaceVertex> ReadFaceVertices( XmlElement face )
		{
			var vertices = new List<FaceVertex>();
			FaceVertex v;

			foreach ( XmlElement _vertex in face.ChildNodes )
			{
				v = new FaceVertex();
				v.Vertex = Helper.ReadAsInt32( _vertex, "Vertex" );
				v.Normal = Helper.ReadAsVector3( _vertex, "Normal" );
				v.TexCoord = Helper.ReadAsVector2( _vertex, "TexCoord" );

				vertices.Add( v );
			}

			return vertices;
		}

		/// <summary>
		/// Faces keep the corner count they were read with. Nothing here splits polygons into
		/// triangles.
		/// </summary>
		List<Face> ReadFaces( XmlElement parent )
		{
			var faces = new List<Face>();

			var _faces = parent["Faces"];

			Face f;

			foreach ( XmlElement _face in _faces.ChildNodes )
			{
				f = new Face();
				f.Material = Helper.ReadAsInt32( _face, "Material" );
				f.Vertices = ReadFaceVertices( _face );

				faces.Add( f );
			}

			return faces;
		}

		public List<Material> ReadMaterials( XmlElement parent )
		{
			var materials = new List<Material>();

			var materialsElement = parent["Materials"];

			// Returns an empty list when the model has no Materials element.
			if ( materialsElement != null )
			{
				Material m;

				foreach ( XmlElement _materialElement in materialsElement )
				{
					m.Name = Helper.ReadAsString( _materialElement, "Name" );
					m.Texture = Helper.ReadAsString( _materialElement, "Texture" );
					m.Opacity = Helper.ReadAsString( _materialElement, "Opacity" );
					m.Normal = Helper.ReadAsString( _materialElement, "Normal" );
					m.DiffuseColor = Helper.ReadAsVector3( _materialElement, "DiffuseColor" );
					m.EmissiveColor = Helper.ReadAsVector3( _materialElement, "EmissiveColor" );
					m.SpecularColor = Helper.ReadAsVector3( _materialElement, "SpecularColor" );
					m.SpecularPower = Helper.ReadAsSingle( _materialElement, "SpecularPower" );

					materials.Add( m );
				}
			}

			return materials;
		}

		public List<Bone> ReadBones( XmlElement parent )
		{
			var bones = new List<Bone>();

			var bonesElement = parent["Bones"];

			if ( bonesElement != null )
			{
				Bone b;

				foreach ( XmlElement boneElement in bonesElement )
				{
					b = new Bone();

					b.Name = Helper.ReadAsString( boneElement, "Name" );
					b.Parent = Helper.ReadAsString( boneElement, "Parent" );

					// The file's Transform element is stored as Definition. Bones.ComputeBindPose
					// later keeps only its translation.
					b.Definition = Helper.ReadAsMatrix( boneElement, "Transform" );

					b.Length = Helper.ReadAsSingle( boneElement, "Length" );
					b.End = Helper.ReadAsVector3( boneElement, "End" );

					bones.Add( b );
				}
			}

			// A model with no bones still gets one parentless bone named Default, so the hierarchy
			// built from this list always has at least one root.
			if ( bones.Count == 0 )
			{
				var b = new Bone();
				b.Name = "Default";
				bones.Add( b );
			}

			return bones;
		}

		List<Mesh> ReadMeshes( XmlElement _model )
		{
			var meshes = new List<Mesh>();
			var _meshes = _model["Meshes"];

			if ( _meshes != null )
			{
				Mesh m;

				foreach ( XmlElement _mesh in _meshes.ChildNodes )
				{
					m = new Mesh();

					m.Name = Helper.ReadAsString( _mesh, "Name" );
					m.Vertices = ReadVertices( _mesh );
					m.Faces = ReadFaces( _mesh );

					// Tangents are computed here because they need both the vertex positions and
					// the face texture coordinates, which are only complete at this point.
					m.ComputeTangentFrame();

					meshes.Add( m );
				}
			}

			return meshes;
		}

		public List<AnimationKeys> ReadAnimationKeys( XmlElement _animation )
		{
			var keys = new List<AnimationKeys>();

			// GetElementsByTagName searches all descendants, not only direct children, so every
			// Keys element anywhere under the animation becomes a track.
			foreach ( XmlElement _keys in _animation.GetElementsByTagName( "Keys" ) )
			{
				keys.Add( ReadKeys( _keys ) );
			}

			return keys;
		}

		/// <summary>
		/// Reads one per-bone track in which every child element is a keyframe with a time, a
		/// rotation quaternion and a position. It passes 1.0 as the fallback for Weight.
		/// </summary>
		public AnimationKeys ReadKeys( XmlElement _keys )
		{
			var keys = new AnimationKeys();

			keys.Bone = Helper.ReadAsString( _keys, "Bone" );
			keys.Weight = Helper.ReadAsSingle( _keys, "Weight", 1.0f );

			var items = new List<AnimationKey>();
			AnimationKey key;

			foreach ( XmlElement _item in _keys.ChildNodes )
			{
				key = new AnimationKey();

				key.Time = Helper.ReadAsSingle( _item, "Time" );

				key.Pose.Rotation = Helper.ReadAsQuaternion( _item, "Rotation" );
				key.Pose.Position = Helper.ReadAsVector3( _item, "Position" );

				items.Add( key );
			}

			keys.SetKeys( items );

			return keys;

		}

		Animation ReadAnimation( XmlElement _animation )
		{
			var animation = new Animation();

			animation.Name = Helper.ReadAsString( _animation, "Name" );
			// Keys must be assigned before Duration is checked, because the fallback below reads
			// LastKeyTime from them.
			animation.AnimationKeys = ReadAnimationKeys( _animation );

			animation.Duration = Helper.ReadAsSingle( _animation, "Duration" );
			// A Duration of exactly 0 is replaced by the animation's LastKeyTime.
			if ( animation.Duration == 0.0f )
			{
				animation.Duration = animation.LastKeyTime;
			}

			return animation;
		}

		List<Animation> ReadAnimations( XmlElement _model )
		{
			var animations = new List<Animation>();
			var _animations = _model["Animations"];
			if ( _animations != null )
			{
				foreach ( XmlElement _animation in _animations.ChildNodes )
				{
					animations.Add( ReadAnimation( _animation ) );
				}
			}

			return animations;
		}


		/// <summary>
		/// Edit-time mesh nested in Document, separate from the renderable Mesh class. Positions
		/// and skinning live on shared vertices, while normals and UVs live on face corners.
		/// </summary>
		public class Mesh
		{
			public string Name;

			public List<DesignVertex> Vertices;
			public List<Face> Faces;

			/// <summary>
			/// Accumulates a tangent and binormal on each shared vertex from every face corner that
			/// uses it, and normalizes the sums. It then copies the frame back onto each corner and
			/// makes the corner's tangent perpendicular to that corner's normal.
			/// </summary>
			public void ComputeTangentFrame()
			{
				for ( int i = 0; i < Vertices.Count; i++ )
				{
					// Reset first because the tangents are built up by addition below. Calling the
					// method twice without this reset would sum on top of the old values.
					Vertices[i].Tangent = Vector3.Zero;
					Vertices[i].Binormal = Vector3.Zero;
				}

				FaceVertex p0;
				FaceVertex p1;
				FaceVertex p2;

				int count;

				int i0;
				int i1;
				int i2;

				DesignVertex v0;
				DesignVertex v1;
				DesignVertex v2;

				Vector3 edge0;
				Vector3 edge1;

				Vector2 t0;
				Vector2 t1;

				float d;
				float r;

				foreach ( var f in Faces )
				{
					count = f.Vertices.Count;
					// Faces with fewer than three corners are skipped.
					if ( count >= 3 )
					{
						// Seeding with the last two corners makes every corner the middle one (p1)
						// exactly once, between its cyclic neighbours. For a triangle A,B,C the
						// middle corners come out as C, then A, then B.
						p1 = f.Vertices[count - 2];
						p2 = f.Vertices[count - 1];

						for ( int i = 0; i < count; i++ )
						{
							p0 = p1;
							p1 = p2;
							p2 = f.Vertices[i];

							i0 = p0.Vertex;
							i1 = p1.Vertex;
							i2 = p2.Vertex;

							v0 = Vertices[i0];
							v1 = Vertices[i1];
							v2 = Vertices[i2];

							// Both position edges and both UV differences start at the same middle
							// corner p1, so each edge pairs with the matching UV difference.
							Vector3.Subtract( ref v0.Position, ref v1.Position, out edge0 );
							Vector3.Subtract( ref v2.Position, ref v1.Position, out edge1 );

							Vector2.Subtract( ref p0.TexCoord, ref p1.TexCoord, out t0 );
							Vector2.Subtract( ref p2.TexCoord, ref p1.TexCoord, out t1 );

							// d is the determinant of the two UV edges. It is zero when those
							// edges are parallel or collapsed, and such corners contribute
							// nothing.
							d = ( t0.Y * t1.X ) - ( t0.X * t1.Y );
							if ( d != 0 )
							{
								r = 1.0f / d;
								// For example, with t0 = (1,0) and t1 = (0,1): d = 0*0 - 1*1 = -1
								// and r = -1, which gives Tangent = edge0 (the edge along which U
								// grows) and Binormal = -edge1.
								p1.Tangent = ( ( edge0 * -t1.Y ) + ( edge1 * t0.Y ) ) * r;
								p1.Binormal = ( ( edge0 * -t1.X ) + ( edge1 * t0.X ) ) * r;

								// The sums go onto the shared DesignVertex object, so every face
								// corner that uses this position adds to the same total.
								Vector3.Add( ref v1.Tangent, ref p1.Tangent, out v1.Tangent );
								Vector3.Add( ref v1.Binormal, ref p1.Binormal, out v1.Binormal );
							}
						}
					}
				}

				foreach ( var v in Vertices )
				{
					// Zero sums are left unnormalized. A vertex that no usable corner touched
					// keeps a zero tangent.
					if ( v.Tangent != Vector3.Zero ) v.Tangent.Normalize();
					if ( v.Binormal != Vector3.Zero ) v.Binormal.Normalize();
				}

				FaceVertex fv;

				foreach ( var f in Faces )
				{
					for ( int i = 0; i < f.Vertices.Count; i++ )
					{
						fv = f.Vertices[i];
						fv.Tangent = Vertices[fv.Vertex].Tangent;
						fv.Binormal = Vertices[fv.Vertex].Binormal;
						// Removes the part of the tangent that lies along the corner normal. For
						// example, tangent (1,1,0) with normal (0,1,0) becomes (1,0,0) before
						// normalizing.
						fv.Tangent = fv.Tangent - ( fv.Normal * Vector3.Dot( fv.Tangent, fv.Normal ) );
						fv.Tangent.Normalize();
					}
				}
			}

			public override string ToString()
			{
				return string.Format( "Mesh{{Name={0}}}", Name );
			}
		}


		/// <summary>
		/// Creates an empty model. Unlike loading, this adds no Default bone.
		/// </summary>
		public Document()
		{
			Materials = new List<Material>();
			Meshes = new List<Mesh>();
			Animations = new Animations( new List<Animation>() );
			Bones = new List<Bone>();
		}

		/// <summary>
		/// Each section reader receives the Model element. Missing Materials, Meshes or Animations
		/// sections become empty lists, and missing Bones becomes a single Default bone.
		/// </summary>
		public Document( string fileName )
		{
			var document = new XmlDocument();

			document.Load( fileName );

			var _model = document["Model"];

			Materials = ReadMaterials( _model );
			Meshes = ReadMeshes( _model );
			Animations = new Animations( ReadAnimations( _model ) );
			Bones = ReadBones( _model );
		}

		void WriteMaterials( XmlElement _model, List<Material> materials )
		{
			var _materials = Helper.AppendChild( _model, "Materials" );
			XmlElement _material;

			foreach ( var material in materials )
			{
				_material = Helper.AppendChild( _materials, "Material" );

				Helper.Write( _material, "Name", material.Name );
				Helper.Write( _material, "Texture", material.Texture );
				Helper.Write( _material, "Normal", material.Normal );
				Helper.Write( _material, "Opacity", material.Opacity );
				Helper.Write( _material, "DiffuseColor", material.DiffuseColor );
				Helper.Write( _material, "EmissiveColor", material.EmissiveColor );
				Helper.Write( _material, "SpecularColor", material.SpecularColor );
				Helper.Write( _material, "SpecularPower", material.SpecularPower );
			}
		}

		void WriteVertices( XmlElement _mesh, List<DesignVertex> vertices )
		{
			var _vertices = Helper.AppendChild( _mesh, "Vertices" );
			XmlElement _vertex;

			for ( int i = 0; i < vertices.Count; i++ )
			{
				_vertex = Helper.AppendChild( _vertices, "Vertex" );

				Helper.Write( _vertex, "Position", vertices[i].Position );
				// Only Bone0 and Bone1 are written, with the other two indices set to 0. The
				// weight is written as (w,0,0,0), so ReadVertices gets w back, or 1.0 when w is 0.
				Helper.Write( _vertex, "BoneIndex", vertices[i].Bone0, vertices[i].Bone1, 0, 0 );
				Helper.Write( _vertex, "BoneWeight", new Vector4( vertices[i].BoneWeight, 0, 0, 0 ) );
			}
		}

		void WriteMesh( XmlElement _meshes, Mesh mesh )
		{
			var _mesh = Helper.AppendChild( _meshes, "Mesh" );

			Helper.Write( _mesh, "Name", mesh.Name );
			WriteVertices( _mesh, mesh.Vertices );
			WriteFaces( _mesh, mesh.Faces );
		}

		/// <summary>
		/// Writes each corner with the same Vertex, TexCoord and Normal children that
		/// ReadFaceVertices reads. Tangents are not written; ComputeTangentFrame rebuilds them on
		/// load.
		/// </summary>
		void WriteFace( XmlElement _faces, Face face )
		{
			var _face = Helper.AppendChild( _faces, "Face" );
			Helper.Write( _face, "Material", face.Material );

			for ( int i = 0; i < face.Vertices.Count; i++ )
			{
				var _vertex = Helper.AppendChild( _face, "FaceVertex" );
				Helper.Write( _vertex, "Vertex", face.Vertices[i].Vertex );
				Helper.Write( _vertex, "TexCoord", face.Vertices[i].TexCoord );
				Helper.Write( _vertex, "Normal", face.Vertices[i].Normal );
			}
		}

		void WriteFaces( XmlElement _mesh, List<Face> faces )
		{
			var _faces = Helper.AppendChild( _mesh, "Faces" );

			for ( int i = 0; i < faces.Count; i++ )
			{
				WriteFace( _faces, faces[i] );
			}
		}

		void WriteMeshes( XmlElement _model, List<Mesh> meshes )
		{
			var _meshes = Helper.AppendChild( _model, "Meshes" );

			foreach ( var mesh in meshes )
			{
				WriteMesh( _meshes, mesh );
			}
		}

		void WriteBone( XmlElement _bones, Bone bone )
		{
			var _bone = Helper.AppendChild( _bones, "Bone" );

			Helper.Write( _bone, "Name", bone.Name );
			Helper.Write( _bone, "Parent", bone.Parent );
			Helper.Write( _bone, "Transform", bone.Definition );
			Helper.Write( _bone, "Length", bone.Length );
			Helper.Write( _bone, "Mass", bone.Mass );
		}

		void WriteBones( XmlElement _model, List<Bone> bones )
		{
			var _bones = Helper.AppendChild( _model, "Bones" );

			foreach ( var bone in bones )
			{
				WriteBone( _bones, bone );
			}
		}

		void WriteAnimationKey( XmlElement _animationKeys, AnimationKey key )
		{
			var _key = Helper.AppendChild( _animationKeys, "Key" );

			Helper.Write( _key, "Time", key.Time );
			Helper.Write( _key, "Position", key.Pose.Position );
			Helper.Write( _key, "Rotation", key.Pose.Rotation );
		}

		void WriteAnimationKeys( XmlElement _animation, AnimationKeys keys )
		{
			var _animationKeys = Helper.AppendChild( _animation, "Keys" );
			Helper.Write( _animationKeys, "Bone", keys.Bone );
			// Weight is written once per track, ahead of that track's keys.
			Helper.Write( _animationKeys, "Weight", keys.Weight );

			foreach ( var key in keys.Items )
			{
				WriteAnimationKey( _animationKeys, key );
			}
		}

		void WriteAnimation( XmlElement _animations, Animation animation )
		{
			var _animation = Helper.AppendChild( _animations, "Animation" );

			Helper.Write( _animation, "Name", animation.Name );
			Helper.Write( _animation, "Duration", animation.Duration );

			foreach ( var keys in animation.AnimationKeys )
			{
				WriteAnimationKeys( _animation, keys );
			}
		}

		void WriteAnimations( XmlElement _model, Animations animations )
		{
			var _animations = Helper.AppendChild( _model, "Animations" );

			foreach ( var animation in animations.Items )
			{
				WriteAnimation( _animations, animation );
			}
		}

		/// <summary>
		/// Builds a new document with one section per list in the order materials, meshes, bones,
		/// animations. XmlDocument.Save replaces any existing file at fileName.
		/// </summary>
		public void Save( string fileName )
		{
			var _document = new XmlDocument();

			var _model = Helper.AppendChild( _document, "Model" );

			WriteMaterials( _model, Materials );
			WriteMeshes( _model, Meshes );
			WriteBones( _model, Bones );
			WriteAnimations( _model, Animations );

			_document.Save( fileName );
		}
	}
}
