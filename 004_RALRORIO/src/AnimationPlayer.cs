/*
 * Samples one animation at a given time and adds its weighted bone poses into shared arrays, so
 * that several players can be blended. Time, Animation and Weight raise Changed only when the new
 * value differs from the stored one. BlendTo finds each keyed bone's slot through the bone's
 * Index. It adds the position scaled by the weight, and the quaternion log of the rotation scaled
 * by the same weight, to that slot. It also adds the weight to a parallel total, and the caller
 * divides by that total and takes the exponential.
 */
using System;
using Microsoft.Xna.Framework;
using RALRORIO.Framework;

namespace RALRORIO
{
    public class AnimationPlayer : IAnimationPlayer
    {
        #region IAnimationPlayer Members

        private float time;

        public float Time
        {
            get { return this.time; }
            set
            {
                if (this.time != value)
                {
                    this.time = value;
                    if(Changed != null) 
                        Changed(this, EventArgs.Empty);
                }
            }
        }

        private Animation animation;
        public Animation Animation
        {
            get { return this.animation; }
            set
            {
                if (this.animation != value)
                {
                    this.animation = value;
                    if (Changed != null)
                        Changed(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Defaults to 1, so a new player contributes at full strength until it is set otherwise.
        /// </summary>
        private float weight = 1.0f;
        public float Weight
        {
            get { return this.weight; }
            set
            {
                if (this.weight != value)
                {
                    this.weight = value;
                    if (Changed != null)
                        Changed(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Requires Animation to be set; the pose and weight arrays must be indexable by every
        /// keyed bone's Index.
        /// </summary>
        public void BlendTo(SkinModel model, Pose[] poses, float[] weights)
        {
            foreach (AnimationKeys keys in Animation.AnimationKeys)
            {
                Pose pose = keys[Time];

                int index = model.Bones[keys.Bone].Index;

                // The effective weight is the player weight times the per-key weight, e.g. 0.5 *
                // 0.4 = 0.2; the same 0.2 goes into weights[index], so the caller's later division
                // turns the sums into an average.
                float w = Weight * keys.Weight;
                pose.Position *= w;
                poses[index].Position += pose.Position;

                // q and -q are the same rotation; moving every sample to non-negative W keeps them
                // on one hemisphere, so their logs add up instead of partly cancelling.
                if (pose.Rotation.W < 0)
                    Quaternion.Negate(ref pose.Rotation, out pose.Rotation);

                // Rotations are blended by summing weighted logs, which the caller averages and
                // maps back with Exp, rather than by adding raw quaternions.
                QuaternionHelper.Log(ref pose.Rotation, out pose.Rotation);
                Quaternion.Multiply(ref pose.Rotation, w, out pose.Rotation);
                Quaternion.Add(ref poses[index].Rotation, ref pose.Rotation, out poses[index].Rotation);

                weights[index] += w;
            }
        }

        public event EventHandler Changed;

        #endregion
    }
}
