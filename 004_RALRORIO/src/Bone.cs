/*
 * Holds one bone's name link to its parent, the matrices that the Bones class fills in for the
 * bind pose, and the bone's current local pose. SetRotationPosition turns a rotation and a
 * position into the Transform matrix that Bones.Update reads. ComputeWorld instead builds a world
 * matrix from the stored Rotation and bind translations of this bone and all its ancestors.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace RALRORIO
{
	public class Bone
	{
		/// <summary>
		/// Position in the list given to Bones. It indexes that class's per-bone arrays.
		/// </summary>
		public int Index;

		public string Parent;
		public string Name;
		public float Length;
		public Vector3 End;

		[ContentSerializer( SharedResource = true )]
		public Bone ParentBone;

		public Matrix InverseWorldBind = Matrix.Identity;
		public Matrix Bind = Matrix.Identity;
		public Matrix WorldBind = Matrix.Identity;
		public Matrix Definition = Matrix.Identity;
		public Matrix Transform = Matrix.Identity;

		public List<Bone> ChildBones = new List<Bone>();

		public Quaternion Rotation = Quaternion.Identity;
		/// <summary>
		/// Default limits use -π/4 and π/4 (45 degrees) for all six arguments.
		/// </summary>
		public RotationConstraint RotationConstraint = new RotationConstraint( -(float)Math.PI / 4, -(float)Math.PI / 4, -(float)Math.PI / 4, (float)Math.PI / 4, (float)Math.PI / 4, (float)Math.PI / 4 );

		public BoneKind Kind;
		public float Mass;

		public void SetRotationPosition( Quaternion rotation, Vector3 position )
		{
			Rotation = rotation;
			Position = position;
			Matrix.CreateFromQuaternion( ref rotation, out Transform );
			// Translation is set after the rotation matrix is built, so the matrix rotates first
			// and then moves.
			Transform.Translation = position;
		}

		public Vector3 Position;

		public override string ToString()
		{
			return string.Format( "Bone{{Name={0}, Parent={1}}}", Name, Parent );
		}

		/// <summary>
		/// Walking up to the root, each step applies that bone's Rotation and then its Bind
		/// translation. The bone's own rotation is therefore applied first and the root's last. It
		/// reads Rotation, not Transform.
		/// </summary>
		public void ComputeWorld( out Matrix result )
		{
			result = Matrix.Identity;
			Matrix intermediary;

			var bone = this;

			var vector = new Vector3( -bone.End.X * 0, -bone.End.Y * 0, -bone.End.Z * 0 );
			Matrix.CreateTranslation( ref vector, out intermediary );
			Matrix.Multiply( ref result, ref intermediary, out result );

			while ( bone != null )
			{
				Matrix.Transform( ref result, ref bone.Rotation, out result );

				var translation = bone.Bind.Translation;
				Matrix.CreateTranslation( ref translation, out intermediary );
				Matrix.Multiply( ref result, ref intermediary, out result );

				bone = bone.ParentBone;
			}
		}

		public void ComputeWorldJointPoint( out Vector3 result )
		{
			Vector3 zero = Vector3.Zero;
			Matrix w;
			ComputeWorld( out w );
			// Transforming the origin gives the translation of the world matrix, which is where
			// this bone's joint sits.
			Vector3.Transform( ref zero, ref w, out result );
		}
	}
}
