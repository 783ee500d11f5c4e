/*
 * Wraps the shared skinned-model animator with one animation player, a layout and a table of
 * collision bodies indexed by BodyPart. The constructor creates one Body per slot, sizes most of
 * them, marks both weapons Invinsible, registers the player and starts the "Confront" clip. Each
 * Update applies the layout to the given world and advances the animation time. It then poses the
 * model from the layout's visual world and snapshots the resulting bone transforms into this
 * object's arrays. Draw writes the saved dual-quaternion snapshot back into the model before
 * drawing. The pose drawn is therefore the one captured at this instance's last Update, even if
 * the model's bones changed since.
 */
using System;
using Microsoft.Xna.Framework;
using RALRORIO;
using RALRORIO.Framework;
using RALRORIO.XModel;
using Math = System.Math;

namespace RALRORIO.Dragoon
{
	class Animator
	{
		readonly SkinModel model;
		public readonly AnimatorLayout Layout;
		public readonly Sound Audio;
		readonly global::RALRORIO.Animator animator = new global::RALRORIO.Animator();
		public global::RALRORIO.Animator Base
		{
			get { return animator; }
		}
		readonly AnimationPlayer player = new AnimationPlayer();
		public AnimationPlayer Player
		{
			get { return player; }
		}
		public SkinModel Model
		{
			get { return model; }
		}
		/// <summary>
		/// Snapshot of the model's skin transforms, refreshed at the end of every Update.
		/// </summary>
		Matrix[] skinTransforms = new Matrix[SkinModel.MaxBones];
		public Matrix[] SkinTransforms
		{
			get { return skinTransforms; }
		}
		/// <summary>
		/// Snapshot of the model's world bone transforms, refreshed with the skin transforms.
		/// </summary>
		Matrix[] worldTransforms = new Matrix[SkinModel.MaxBones];
		public Matrix[] WorldTransforms
		{
			get { return worldTransforms; }
		}

		public void Draw()
		{
			// Restores this instance's pose into the model right before drawing, since another
			// user of the model may have overwritten it.
			boneArray.CopyTo(animator.Model.Bones.SkinTransformsAsDualQuaternion, 0);
			animator.Draw();
		}
		public void Draw(SkinEffect effect)
		{
			boneArray.CopyTo(animator.Model.Bones.SkinTransformsAsDualQuaternion, 0);
			animator.Draw(effect);
		}

		public Body[] Bodies = new Body[(int)BodyPart.Maximum];
		public readonly BodyParts BodyParts;
		public Matrix World = Matrix.Identity;

		/// <summary>
		/// Twice MaxBones, because a dual quaternion is a pair of quaternions per bone.
		/// </summary>
		Quaternion[] boneArray = new Quaternion[SkinModel.MaxBones * 2];

		public Animator(SkinModel model, Sound audio, Transit transit)
		{
			this.model = model;
			animator.Model = model;
			this.Layout = new AnimatorLayout(this) { Transit = transit };
			int i;
			for (i = 0; i < Bodies.Length; i++)
				Bodies[i] = new Body();
			// Each Bounds puts the box scale on the diagonal and an offset in the last row, the
			// XNA translation. Hip is a uniform 6 with no offset. UArmL is 8×3×3 shifted +4 on X,
			// and UArmR is mirrored at -4. WeaponR is 2×20×50 pushed 25 along Z.
			Bodies[(int)BodyPart.Hip].Bounds = new Matrix(6, 0, 0, 0, 0, 6f, 0, 0, 0, 0, 6f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.Waist].Bounds = new Matrix(5, 0, 0, 0, 0, 5f, 0, 0, 0, 0, 5f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.Abdomen].Bounds = new Matrix(5, 0, 0, 0, 0, 5f, 0, 0, 0, 0, 5f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.Chest].Bounds = new Matrix(5, 0, 0, 0, 0, 5f, 0, 0, 0, 0, 5f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.WeaponR].Bounds = new Matrix(2, 0, 0, 0, 0, 20f, 0, 0, 0, 0, 50f, 0, 0, 0, 25f, 1);
			Bodies[(int)BodyPart.Head].Bounds = new Matrix(4, 0, 0, 0, 0, 6f, 0, 0, 0, 0, 4f, 0, 0, 2, 0, 1);
			Bodies[(int)BodyPart.Neck].Bounds = new Matrix(2, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 2f, 0, 0, 2, 0, 1);
			Bodies[(int)BodyPart.ShoulderL].Bounds = new Matrix(4, 0, 0, 0, 0, 4f, 0, 0, 0, 0, 4f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.ShoulderR].Bounds = new Matrix(4, 0, 0, 0, 0, 4f, 0, 0, 0, 0, 4f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.UArmL].Bounds = new Matrix(8, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, 4, 0, 0, 1);
			Bodies[(int)BodyPart.UArmR].Bounds = new Matrix(8, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, -4, 0, 0, 1);
			Bodies[(int)BodyPart.LArmL].Bounds = new Matrix(8, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, 4, 0, 0, 1);
			Bodies[(int)BodyPart.LArmR].Bounds = new Matrix(8, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, -4, 0, 0, 1);
			Bodies[(int)BodyPart.HandL].Bounds = new Matrix(2, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.HandR].Bounds = new Matrix(2, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.Finger11L].Bounds = new Matrix(2f, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.Finger12L].Bounds = new Matrix(2f, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.Finger13L].Bounds = new Matrix(2f, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.Finger11R].Bounds = new Matrix(2f, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.Finger12R].Bounds = new Matrix(2f, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.Finger13R].Bounds = new Matrix(2f, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.ULegL].Bounds = new Matrix(4, 0, 0, 0, 0, 10f, 0, 0, 0, 0, 4f, 0, 0, -7, 0, 1);
			Bodies[(int)BodyPart.ULegR].Bounds = new Matrix(3, 0, 0, 0, 0, 10f, 0, 0, 0, 0, 3f, 0, 0, -7, 0, 1);
			Bodies[(int)BodyPart.LLegL].Bounds = new Matrix(3, 0, 0, 0, 0, 10f, 0, 0, 0, 0, 3f, 0, 0, -7, 0, 1);
			Bodies[(int)BodyPart.LLegR].Bounds = new Matrix(3, 0, 0, 0, 0, 10f, 0, 0, 0, 0, 3f, 0, 0, -7, 0, 1);
			Bodies[(int)BodyPart.FootL].Bounds = new Matrix(3, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.FootR].Bounds = new Matrix(3, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.ToeL].Bounds = new Matrix(3, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 4f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.ToeR].Bounds = new Matrix(3, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 4f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.BustL].Bounds = new Matrix(3, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.BustR].Bounds = new Matrix(3, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 1);
			Bodies[(int)BodyPart.WeaponR].Invinsible = true;
			Bodies[(int)BodyPart.WeaponL].Invinsible = true;
			this.BodyParts = new BodyParts(model);
			this.Audio = audio;
			// Registering the player with the base animator lets Update advance it together with
			// any other players there.
			animator.Players.Add(player);
			// The model must contain an animation named "Confront".
			StartClip("Confront");
		}

		public void Update(int elapsedFrames, Matrix world)
		{
			// The layout goes first so that VisualWorld is current when the model is posed below.
			Layout.Apply(world);
			// Zero elapsed frames freezes clip time but still re-poses the model. When time
			// reaches the duration it resets to 0 and drops any overshoot. With Duration 60, Time
			// 58 and 3 frames elapsed, Time becomes 0, not 1.
			if (elapsedFrames != 0)
			{
				foreach (IAnimationPlayer player in animator.Players)
				{
					player.Time += elapsedFrames;
					if (player.Time >= player.Animation.Duration)
						player.Time = 0;
				}
			}
			animator.Update(Layout.VisualWorld);
			// Copies are taken after posing, so Draw and callers see this frame's pose.
			animator.Model.Bones.SkinTransforms.CopyTo(skinTransforms, 0);
			animator.Model.Bones.WorldTransforms.CopyTo(worldTransforms, 0);
			animator.Model.Bones.SkinTransformsAsDualQuaternion.CopyTo(boneArray, 0);
		}

		public void StartClip(string name)
		{
			// Only the clip is swapped; Time is kept. If Time exceeds the new clip's duration, it
			// wraps to 0 on the next nonzero Update.
			player.Animation = animator.Model.Animations[name];
		}
		public void StartClip(Animation clip)
		{
			player.Animation = clip;
		}
	}
}
