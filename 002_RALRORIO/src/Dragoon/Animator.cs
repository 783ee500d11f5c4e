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
		Matrix[] skinTransforms = new Matrix[59];
		public Matrix[] SkinTransforms
		{
			get { return skinTransforms; }
		}
		Matrix[] worldTransforms = new Matrix[59];
		public Matrix[] WorldTransforms
		{
			get { return worldTransforms; }
		}

		public void Draw()
		{
			boneArray.CopyTo(animator.Model.Bones.SkinTransformsAsDualQuaternion, 0);
			animator.Draw();
		}
		public void Draw(SkinEffect effect)
		{
			boneArray.CopyTo(animator.Model.Bones.SkinTransformsAsDualQuaternion, 0);
			animator.Draw(effect);
		}

		public Body[] Bodies = new Body[36];
		public readonly BodyParts BodyParts;
		public Matrix World = Matrix.Identity;

		Quaternion[] boneArray = new Quaternion[59 * 2];

		public Animator(SkinModel model, Sound Audio, Transit transit)
		{
			this.model = model;
			animator.Model = model;
			this.Layout = new AnimatorLayout(this) { Transit = transit };
			int i;
			for (i = 0; i < Bodies.Length; i++)
				Bodies[i] = new Body();
			Bodies[17].Bounds = new Matrix(6, 0, 0, 0, 0, 6f, 0, 0, 0, 0, 6f, 0, 0, 0, 0, 1);
			Bodies[15].Bounds = new Matrix(5, 0, 0, 0, 0, 5f, 0, 0, 0, 0, 5f, 0, 0, 0, 0, 1);
			Bodies[16].Bounds = new Matrix(5, 0, 0, 0, 0, 5f, 0, 0, 0, 0, 5f, 0, 0, 0, 0, 1);
			Bodies[14].Bounds = new Matrix(5, 0, 0, 0, 0, 5f, 0, 0, 0, 0, 5f, 0, 0, 0, 0, 1);
			Bodies[11].Bounds = new Matrix(2, 0, 0, 0, 0, 20f, 0, 0, 0, 0, 50f, 0, 0, 0, 25f, 1);
			Bodies[0].Bounds = new Matrix(4, 0, 0, 0, 0, 6f, 0, 0, 0, 0, 4f, 0, 0, 2, 0, 1);
			Bodies[1].Bounds = new Matrix(2, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 2f, 0, 0, 2, 0, 1);
			Bodies[2].Bounds = new Matrix(4, 0, 0, 0, 0, 4f, 0, 0, 0, 0, 4f, 0, 0, 0, 0, 1);
			Bodies[3].Bounds = new Matrix(4, 0, 0, 0, 0, 4f, 0, 0, 0, 0, 4f, 0, 0, 0, 0, 1);
			Bodies[4].Bounds = new Matrix(8, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, 4, 0, 0, 1);
			Bodies[5].Bounds = new Matrix(8, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, -4, 0, 0, 1);
			Bodies[6].Bounds = new Matrix(8, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, 4, 0, 0, 1);
			Bodies[7].Bounds = new Matrix(8, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, -4, 0, 0, 1);
			Bodies[8].Bounds = new Matrix(2, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[9].Bounds = new Matrix(2, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[30].Bounds = new Matrix(2f, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[32].Bounds = new Matrix(2f, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[34].Bounds = new Matrix(2f, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[31].Bounds = new Matrix(2f, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[33].Bounds = new Matrix(2f, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[35].Bounds = new Matrix(2f, 0, 0, 0, 0, 1f, 0, 0, 0, 0, 2f, 0, 0, 0, 0, 1);
			Bodies[18].Bounds = new Matrix(4, 0, 0, 0, 0, 10f, 0, 0, 0, 0, 4f, 0, 0, -7, 0, 1);
			Bodies[19].Bounds = new Matrix(3, 0, 0, 0, 0, 10f, 0, 0, 0, 0, 3f, 0, 0, -7, 0, 1);
			Bodies[20].Bounds = new Matrix(3, 0, 0, 0, 0, 10f, 0, 0, 0, 0, 3f, 0, 0, -7, 0, 1);
			Bodies[21].Bounds = new Matrix(3, 0, 0, 0, 0, 10f, 0, 0, 0, 0, 3f, 0, 0, -7, 0, 1);
			Bodies[22].Bounds = new Matrix(3, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 1);
			Bodies[23].Bounds = new Matrix(3, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 1);
			Bodies[24].Bounds = new Matrix(3, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 4f, 0, 0, 0, 0, 1);
			Bodies[25].Bounds = new Matrix(3, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 4f, 0, 0, 0, 0, 1);
			Bodies[26].Bounds = new Matrix(3, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 1);
			Bodies[27].Bounds = new Matrix(3, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 3f, 0, 0, 0, 0, 1);
			Bodies[11].Invinsible = true;
			Bodies[10].Invinsible = true;
			this.BodyParts = new BodyParts(model);
			this.Audio = Audio;
			animator.Players.Add(player);
			StartClip("Confront");
		}

		public void Update(int elaspedFrames, Matrix world)
		{
			Layout.Apply(world);
			if (elaspedFrames != 0)
			{
				foreach (IAnimationPlayer player in animator.Players)
				{
					player.Time += elaspedFrames;
					if (player.Time >= player.Animation.Duration)
						player.Time = 0;
				}
			}
			animator.Update(Layout.VisualWorld);
			animator.Model.Bones.SkinTransforms.CopyTo(skinTransforms, 0);
			animator.Model.Bones.WorldTransforms.CopyTo(worldTransforms, 0);
			animator.Model.Bones.SkinTransformsAsDualQuaternion.CopyTo(boneArray, 0);
		}

		public void StartClip(string Name)
		{
			player.Animation = animator.Model.Animations[Name];
		}
		public void StartClip(Animation clip)
		{
			player.Animation = clip;
		}
	}
}
