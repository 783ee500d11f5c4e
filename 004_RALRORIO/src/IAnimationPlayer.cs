/*
 * Contract for what Animator blends: a time, an animation and a weight, BlendTo adding into shared
 * pose and weight arrays, and a Changed event.
 */
using System;
using RALRORIO.Framework;
using Microsoft.Xna.Framework;

namespace RALRORIO
{
    public interface IAnimationPlayer
    {
        float Time { get; set; }        
        Animation Animation { get; set; }
        float Weight { get; set; }

        void BlendTo(SkinModel model, Pose[] poses, float[] weights);

        event EventHandler Changed;
    }
}
