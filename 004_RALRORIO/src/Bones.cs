/*
 * Turns a flat bone list into a linked hierarchy, computes each bone's bind pose once, and on
 * every frame turns each bone's local Transform into world and skinning matrices. The constructor
 * indexes bones by name, links parents to children, and builds a depth-first order in which each
 * parent comes before its descendants. ComputeBindPose and Update both walk that order and read
 * the parent's result computed just before. Update writes fixed-size arrays indexed by Bone.Index
 * and then converts the skin matrices into quaternion pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using RALRORIO.Framework;

namespace RALRORIO
{
	public class Bones
	{
		[ContentSerializer( SharedResource = true )]
		List<Bone> traversalBones;

		// Scrap array which stores the absolute transform for each bone while processing skinning.
		Matrix[] skinTransforms = new Matrix[SkinModel.MaxBones];
		/// <summary>
		/// Reused on every frame. Every Bone.Index must stay below the array length.
		/// </summary>
		Matrix[] worldTransforms = new Matrix[SkinModel.MaxBones];
		/// <summary>
		/// Holds two quaternions per skin matrix: the real part at 2i and the dual part at 2i+1.
		/// </summary>
		Quaternion[] skinTransformsAsDualQuaternion = new Quaternion[SkinModel.MaxBones * 2];

		internal Bones() { }

		public Bones( List<Bone> bones )
		{
			// Add all the child bones to the parent bones.
			bonesByName = new Dictionary<string, Bone>( bones.Count );

			int index = 0;
			foreach ( var bone in bones )
			{
				// Index follows the order of the given list, while this[int] and Items use
				// traversal order, so the two numberings can differ.
				bone.Index = index++;
				// Dictionary.Add throws ArgumentException when two bones share a name.
				bonesByName.Add( bone.Name, bone );
			}

			foreach ( var bone in bones )
			{
				// A Parent name that matches no bone throws KeyNotFoundException here.
				bone.ParentBone = ( bone.Parent == null ) ? null : bonesByName[bone.Parent];

				if ( bone.ParentBone != null )
					bone.ParentBone.ChildBones.Add( bone );
			}

			traversalBones = TraversalBones( bones );

			ComputeBindPose();
		}

		/// <summary>
		/// Computes the skinning transforms for the current bone transforms.
		/// </summary>
		public void Update( Matrix world )
		{
			Matrix boneTransform;
			foreach ( var bone in traversalBones )
			{
				// The local Transform is applied before the bind offset, and the parent's world
				// matrix after both.
				Matrix.Multiply( ref bone.Transform, ref bone.Bind, out boneTransform );

				if ( bone.ParentBone == null )
				{
					Matrix.Multiply( ref boneTransform, ref world, out worldTransforms[bone.Index] );
				}
				else
				{
					Matrix.Multiply( ref boneTransform, ref worldTransforms[bone.ParentBone.Index], out worldTransforms[bone.Index] );
				}

				// At rest (Transform and world both identity) the world matrix equals WorldBind,
				// so the skin matrix is InverseWorldBind * WorldBind, which is identity.
				Matrix.Multiply( ref bone.InverseWorldBind, ref worldTransforms[bone.Index], out skinTransforms[bone.Index] );
			}

			MatrixToDualQuaternion( skinTransforms, skinTransformsAsDualQuaternion );
		}

		/// <summary>
		/// destination needs twice as many entries as source. For example, source entry 3 fills
		/// destination 6 and 7.
		/// </summary>
		public static void MatrixToDualQuaternion( Matrix[] source, Quaternion[] destination )
		{
			for ( int index = 0; index < source.Length; ++index )
			{
				int offset = ( index * 2 );

				Quaternion rotation;
				Vector3 translation = source[index].Translation;
				Quaternion.CreateFromRotationMatrix( ref source[index], out rotation );
				DualQuaternion dualQuaternion;
				DualQuaternion.CreateFromRotationPosition( ref rotation, ref translation, out dualQuaternion );

				destination[offset] = dualQuaternion.Real;
				destination[offset + 1] = dualQuaternion.Dual;
			}
		}

		#region Reading

		/// <summary>
		/// Compute the inverse binding matrix that transforms each bone from bone space to model space.
		/// Then re-compute the translation part of the bind matrix to transform bone points
		/// from the parent bone origin to this bone's origin.
		/// </summary>
		void ComputeBindPose()
		{
			foreach ( var bone in traversalBones )
			{
				bone.Bind = Matrix.Identity;
				// Only the translation of Definition is kept, so any rotation in it is dropped
				// from the bind pose.
				bone.Bind.Translation = bone.Definition.Translation;

				if ( bone.ParentBone == null )
				{
					bone.WorldBind = bone.Bind;
				}
				else
				{
					Matrix.Multiply( ref bone.Bind, ref bone.ParentBone.WorldBind, out bone.WorldBind );
				}

				// InverseWorldBind maps model space back into this bone's rest space. Update uses
				// it to build the skin matrix.
				Matrix.Invert( ref bone.WorldBind, out bone.InverseWorldBind );
			}
		}

		/// <summary>
		/// Perform a depth-first recursive traversal of the children bones. 
		/// </summary>		
		static IEnumerable<Bone> TraversalBones( Bone parent )
		{
			foreach ( var child in parent.ChildBones )
			{
				yield return child;

				foreach ( var b in TraversalBones( child ) )
				{
					yield return b;
				}
			}
		}

		/// <summary>
		/// Takes the roots in list order and places each one ahead of its whole subtree.
		/// </summary>
		List<Bone> TraversalBones( List<Bone> sourceBones )
		{
			var bones = new List<Bone>( sourceBones.Count );

			for ( int i = 0; i < sourceBones.Count; i++ )
			{
				if ( sourceBones[i].ParentBone == null )
				{
					bones.Add( sourceBones[i] );
					bones.AddRange( TraversalBones( sourceBones[i] ) );
				}
			}

			return bones;
		}

		#endregion

		public Bone this[string name]
		{
			get
			{
				Bone b;

				if ( bonesByName == null )
					bonesByName = traversalBones.ToDictionary( bone => bone.Name );

				// Returns null instead of throwing when no bone has that name.
				return bonesByName.TryGetValue( name, out b ) ? b : null;
			}
		}

		public Bone this[int index]
		{
			get
			{
				return traversalBones[index];
			}
		}

		public int Count
		{
			get
			{
				return traversalBones.Count;
			}
		}


		public Matrix[] SkinTransforms { get { return skinTransforms; } }
		public Matrix[] WorldTransforms { get { return worldTransforms; } }
		public Quaternion[] SkinTransformsAsDualQuaternion { get { return skinTransformsAsDualQuaternion; } }

		public List<Bone> Items
		{
			get
			{
				return traversalBones;
			}

			internal set
			{
				traversalBones = value;
			}
		}

		Dictionary<string, Bone> bonesByName;
	}
}
