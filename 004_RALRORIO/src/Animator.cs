/*
 * Drives a skinned model's bones, either by blending every player in Players or by applying one
 * animation directly, then updates the model and forwards drawing to it. Update(Matrix) clears
 * per-bone pose and weight scratch arrays, lets each player add into them, and normalizes each
 * weighted bone. It then writes the results to the bones and calls the model's Update with the
 * world matrix. Setting Model to a new value raises ModelChanged through the overridable
 * OnModelChanged. Every Update and Draw does nothing while Model is null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RALRORIO;
using RALRORIO.Framework;
using RALRORIO.Sphynx;

namespace RALRORIO
{
    public class Animator
    {
        public List<IAnimationPlayer> Players = new List<IAnimationPlayer>();
        static Vector3 zero = Vector3.Zero;
        static Quaternion zeroQuaternion = new Quaternion();
        /// <summary>
        /// Reused on every Update and indexed by bone, so the model's bone count must not exceed
        /// SkinModel.MaxBones.
        /// </summary>
        Pose[] poses = new Pose[SkinModel.MaxBones];
        float[] weights = new float[SkinModel.MaxBones];

        protected SkinModel model;

        public event EventHandler ModelChanged;
        public virtual void OnModelChanged()
        {
            if (ModelChanged != null)
                ModelChanged(this, EventArgs.Empty);
        }

        public virtual SkinModel Model
        {
            get { return this.model; }
            set
            {
                if (this.model != value)
                {
                    this.model = value;
                    OnModelChanged();
                }
            }
        }


        public void Update(Matrix world)
        {
            if (this.Model == null)
                return;

            // Players only add into these slots, so they are zeroed first; a zero quaternion is
            // the neutral start for summing rotation logs.
            for (int i = 0; i < this.Model.Bones.Count; i++)
            {
                this.poses[i].Position = zero;
                this.poses[i].Rotation = zeroQuaternion;
                this.weights[i] = 0.0f;
            }

            foreach (var player in Players)
            {
                player.BlendTo(this.Model, this.poses, this.weights);
            }

            // Dividing by the total weight turns the sums into weighted averages, e.g. players
            // with weights 0.2 and 0.6 give a total of 0.8 and a multiplier of 1.25. Exp then maps
            // the averaged log back to a rotation. Bones with a zero total skip the division and
            // keep the zeroed pose.
            for (int i = 0; i < Model.Bones.Count; i++)
                if (this.weights[i] > 0)
                {
                    float w = 1 / this.weights[i];

                    Vector3.Multiply(ref this.poses[i].Position, w, out this.poses[i].Position);

                    Quaternion.Multiply(ref this.poses[i].Rotation, w, out this.poses[i].Rotation);
                    QuaternionHelper.Exp(ref this.poses[i].Rotation, out this.poses[i].Rotation);
                }

            for (int i = 0; i < Model.Bones.Count; i++)
                this.Model.Bones[i].SetRotationPosition(this.poses[this.Model.Bones[i].Index].Rotation, this.poses[this.Model.Bones[i].Index].Position);

            this.Model.Update(world);
        }

        /// <summary>
        /// Bypasses blending: each keyed bone's transform is set straight from the sample at time,
        /// and keyed bones that resolve to null are skipped.
        /// </summary>
        public void Update(Matrix world, Animation animation, float time)
        {
            if (this.Model == null)
                return;

            foreach (var animationKeys in animation.AnimationKeys)
            {
                Bone bone = Model.Bones[animationKeys.Bone];
                if (bone != null)
                    bone.Transform = animationKeys[time].Transform;
            }
            this.Model.Update(world);
        }

        /// <summary>
        /// Draws the skeleton as debug lines and circles; the other overloads render the meshes
        /// with each part's effect or with one shared SkinEffect.
        /// </summary>
        public void Draw(VectorGraphics graphics)
        {
            if (this.Model != null)
                this.Model.Draw(graphics);
        }

        public void Draw()
        {
            if (this.Model != null)
                this.Model.Draw();
        }

        public void Draw(SkinEffect effect)
        {
            if (this.Model != null)
                this.Model.Draw(effect);
        }
    }
}
