using System;
using System.Collections.Generic;
using RALRORIO.Framework;

namespace RALRORIO
{
    /// <summary>
    /// A named clip: one keyframe track per bone. Times are in frames (60 per second).
    /// </summary>
    public class Animation
    {
        public string Name;
        public List<AnimationKeys> AnimationKeys;

        private float duration;

        /// <summary>
        /// Also handed on to every track, whose interpolation from the last key back to the first
        /// reads its own Duration. Set it after AnimationKeys.
        /// </summary>
        public float Duration
        {
            get { return this.duration; }
            set
            {
                this.duration = value;
                foreach (var keys in this.AnimationKeys)
                    keys.Duration = value;
            }
        }

        /// <summary>
        /// The time of the latest last key over all tracks.
        /// </summary>
        public float LastKeyTime
        {
            get
            {
                float time = 0.0f;
                foreach (var keys in this.AnimationKeys)
                    time = Math.Max(time, keys.Items[keys.Items.Length - 1].Time);
                return time;
            }
        }
    }
}
