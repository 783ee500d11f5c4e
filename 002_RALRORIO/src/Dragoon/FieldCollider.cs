/*
 * Keeps each actor inside the stage after it moves. Depth Z is clamped to -200..200 and height Y
 * to no less than 0, and the velocity component pointing out of the box is zeroed. An impact
 * faster than 8 against a side records a wall hit. A fall faster than 8 onto the floor triggers a
 * landing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RALRORIO.Dragoon
{
    internal class FieldCollider {
        public List<Actor> Items {
            get { return items; }
        }

        readonly BoundingBox bounds;
        readonly List<Actor> items = new List<Actor>();
        readonly Sound audio;
        /// <summary>
        /// There is one flag per actor index, so Items may hold at most two actors before oldHit[i]
        /// throws.
        /// </summary>
        readonly List<bool> oldHit = new List<bool>() { false, false };
        readonly List<bool> hit = new List<bool>() { false, false };

        public FieldCollider(Sound audio) {
            this.bounds = new BoundingBox(new Vector3(0, 0, -200), new Vector3(0, 1000, 200));
            this.audio = audio;
        }

        public void Update() {
            int i = 0;
            foreach (Actor it in items) {
                oldHit[i] = hit[i];
                // Matrix and Vector3 are structs, so these are copies that must be written back at
                // the end of the loop.
                Matrix   world = it.Animator.World;
                Vector3 velocity = it.MotionControl.Velocity;
                const float impactThreshold = 8;
                // M43 and M42 are the world translation's Z and Y. For example, Z = -230 with
                // velocity.Z = -12 becomes -200, sets hit, and sets velocity.Z to 0.
                if (world.M43 < bounds.Min.Z) {
                    world.M43 = bounds.Min.Z;
                    hit[i] = velocity.Z < -impactThreshold;
                    velocity.Z = Math.Max(0, velocity.Z);
                }
                if (world.M43 > bounds.Max.Z) {
                    world.M43 = bounds.Max.Z;
                    hit[i] = velocity.Z > +impactThreshold;
                    velocity.Z = Math.Min(0, velocity.Z);
                }
                if (world.M42 < bounds.Min.Y) {
                    world.M42 = bounds.Min.Y;
                    // A slower contact is clamped without a landing call but still sets Landed.
                    if (velocity.Y < -impactThreshold)
                        it.PerformLand();
                    velocity.Y = Math.Max(0, velocity.Y);
                    it.MotionControl.Landed = true;
                } else {
                    it.MotionControl.Landed = false;
                }
                it.Animator.World = world;
                it.MotionControl.Velocity = velocity;
                ++i;
            }
        }
    }
}
