/*
 * Stores one bone's keyframed poses and samples them at any time with Catmull-Rom splines over
 * four neighbouring keys, wrapping indices around the array so the track loops back to its first
 * key after Duration. The indexer keeps a cursor from the previous lookup and walks backward, then
 * forward, from it to find the segment, so sampling with steadily rising times stays cheap. Keys
 * must be loaded and sorted by time, and there must be at least one, before the indexer is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALRORIO.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace RALRORIO.Framework
{
    /// <summary>
    /// One sample: the pose a bone has at Time.
    /// </summary>
    public struct AnimationKey
    {
        public float Time;
        public Pose Pose;
    }

    public class AnimationKeys
    {
        [ContentSerializer]
        AnimationKey[] Keys;
        /// <summary>
        /// Serialized alongside the keys and reused as the lookup cursor between indexer calls.
        /// </summary>
        [ContentSerializer]
        int currentIndex;

        public AnimationKeys()
        {
            Weight = 1.0f;
        }

        public string Bone { get; set; }
        public float Weight { get; set; }

        /// <summary>
        /// Original keys.
        /// </summary>
        public AnimationKey[] Items { get { return Keys; } }

        /// <summary>
        /// Copies the list into a new array; the cursor is not reset, which is why the indexer
        /// clamps it first.
        /// </summary>
        public void SetKeys(List<AnimationKey> keys)
        {
            this.Keys = keys.ToArray();
        }

        /// <summary>
        /// Adding Count before the modulo keeps index - 1 non-negative. With Count 4 and index 0:
        /// i0=3, i1=0, i2=1, i3=2; with index 3: i0=2, i1=3, i2=0, i3=1.
        /// </summary>
        void GetQuadIndices(int index, out int i0, out int i1, out int i2, out int i3)
        {
            int i = index + Count;
            i0 = (i - 1) % Count;
            i1 = i % Count;
            i2 = (i + 1) % Count;
            i3 = (i + 2) % Count;
        }

        int Count { get { return Keys.Length; } }

        /// <summary>
        /// Length of the loop, used to close the segment running from the last key back to the
        /// first.
        /// </summary>
        public float Duration { get; set; }

        public Pose this[float time]
        {
            get
            {
                // Guards against a cursor left past the end by a shorter key array.
                currentIndex = Math.Min(currentIndex, Keys.Length - 1);

                // Can end at -1 when time precedes the first key; the next line brings it back to
                // 0.
                while (currentIndex >= 0)
                {
                    if (time >= Keys[currentIndex].Time)
                        break;
                    currentIndex--;
                }

                currentIndex = Math.Max(currentIndex, 0);

                // Stops just past the last key with Time <= time and steps back onto it; a time
                // beyond every key leaves the cursor at Length, clamped below.
                while (currentIndex < Keys.Length)
                {
                    if (time < Keys[currentIndex].Time)
                    {
                        currentIndex--;
                        break;
                    }
                    currentIndex++;
                }
                currentIndex = Math.Min(currentIndex, Keys.Length - 1);

                int i0, i1, i2, i3;
                GetQuadIndices(currentIndex, out i0, out i1, out i2, out i3);

                float amount;
                float key1Time = Keys[i1].Time;
                float timeShift;
                // i2 > i1 means an ordinary segment; otherwise i1 is the last key and the segment
                // wraps to key 0 across Duration.
                if (i2 > i1)
                {
                    timeShift = time - key1Time;
                    if (timeShift < 0)
                        timeShift = 0;
                    // Keys at 0, 1 and 2 sampled at 1.5: i1=1, i2=2, amount = 0.5 / 1 = 0.5.
                    amount = ((time - key1Time) / (Keys[i2].Time - key1Time));
                }
                else
                {
                    // Interpolation over the Duration (from one key to 0 (that is Duration))
                    amount = (time - key1Time) / (Duration - key1Time + Keys[i2].Time);
                }
                amount = Microsoft.Xna.Framework.MathHelper.Clamp(amount, 0.0f, 1.0f);

                Pose result = new Pose();
                Quaternion q0 = Keys[i0].Pose.Rotation;
                Quaternion q1 = Keys[i1].Pose.Rotation;
                Quaternion q2 = Keys[i2].Pose.Rotation;
                Quaternion q3 = Keys[i3].Pose.Rotation;

                // q and -q are the same rotation; putting q0 in the positive-W half and each later
                // key in the same half as the one before keeps the log-space spline on the short
                // arc.
                if (q0.W < 0f)
                    Quaternion.Negate(ref q0, out q0);

                float dot;
                Quaternion.Dot(ref q0, ref q1, out dot);
                if (dot < 0)
                    Quaternion.Negate(ref q1, out q1);

                Quaternion.Dot(ref q1, ref q2, out dot);
                if (dot < 0)
                    Quaternion.Negate(ref q2, out q2);

                Quaternion.Dot(ref q2, ref q3, out dot);
                if (dot < 0)
                    Quaternion.Negate(ref q3, out q3);

                QuaternionHelper.CatmullRom(ref q0, ref q1, ref q2, ref q3, amount, out result.Rotation);
                // Positions use the same amount with the framework's own Catmull-Rom.
                Vector3.CatmullRom(ref Keys[i0].Pose.Position, ref Keys[i1].Pose.Position, ref Keys[i2].Pose.Position, ref Keys[i3].Pose.Position, amount, out result.Position);

                return result;
            }
        }

        public override string ToString()
        {
            return string.Format("AnimationKeys{{Bone={0}}}", Bone);
        }
    }
}
