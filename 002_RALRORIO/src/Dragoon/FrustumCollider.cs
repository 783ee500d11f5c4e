/*
 * Turns each fighter's 36 animated bodies into world-space frustums, then tests every body of one
 * fighter against every body of the other, in both directions. The private Update must run first
 * on each call so that the frustums match the current pose. Collide then gives the strongest
 * overlapping attack for each side and sums the hit midpoints, which Update averages into one hit
 * position per side.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using RALRORIO.XModel;
using RALRORIO;
using Device = Microsoft.Xna.Framework.Graphics.GraphicsDevice;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using String = System.String;

namespace RALRORIO.Dragoon
{
    class FrustumCollider
    {
        public Actor Left;
        public Actor Right;

        /// <summary>
        /// leftDamage is the largest Offense of any left body that touches a right body, and
        /// rightPosition is where those hits land; the right-side outputs mirror this. Example: two
        /// left hits with midpoints (0,2,0) and (2,2,0) give rightPosition (1,2,0).
        /// </summary>
        public void Update(out float leftDamage, out float rightDamage, out Vector3 rightPosition, out Vector3 leftPosition)
        {
            Update(Left);
            Update(Right);

            rightPosition = Vector3.Zero;
            leftPosition = Vector3.Zero;

            leftDamage = 0;
            rightDamage = 0;

            var leftHits = 0;
            var rightHits = 0;

            var leftBodies = Left.Animator.Bodies;
            var rightBodies = Right.Animator.Bodies;

            for (int i = 0; i < (int)BodyPart.Maximum; i++)
            {
                var l = leftBodies[i];
                for (int j = 0; j < (int)BodyPart.Maximum; j++)
                {
                    var r = rightBodies[j];
                    leftDamage = MathHelper.Max(leftDamage, Collide(l, r, ref rightPosition, ref rightHits));
                    rightDamage = MathHelper.Max(rightDamage, Collide(r, l, ref leftPosition, ref leftHits));
                }
            }
            // Dividing the summed midpoints by the hit count gives their mean; with no hits the
            // position stays zero.
            if (leftHits > 0) leftPosition = leftPosition / leftHits;
            if (rightHits > 0) rightPosition = rightPosition / rightHits;

        }

        private void Update(Actor actor)
        {
            var animator = actor.Animator;
            var bodies = animator.Bodies;
            for (int i = 0; i < (int)BodyPart.Maximum; i++)
            {
                var bone = animator.BodyParts[(BodyPart)i];
                var body = bodies[i];
                body.Intersection = false;
                if(bone != null)
                {
                    var index = bone.Index;
                    Matrix transform;
                    // Bounds is applied before the bone's world transform, so the body volume
                    // follows the bone. BoundingFrustum treats its matrix as a view-projection, so
                    // storing the inverse carries its clip box into world space through transform.
                    Matrix.Multiply(ref body.Bounds, ref animator.WorldTransforms[index], out transform);
                    body.Transform = transform;
                    Matrix.Invert(ref transform, out transform);
                    body.Frustum.Matrix = transform;
                }
                else
                {
                    body.Invinsible = true;
                }            
            }
        }

        private static float Collide(Body offense, Body defense, ref Vector3 center, ref int hits)
        {
            // A pair counts only when the attacker's Offense is positive and the defender is
            // neither Invinsible nor at Defense 1 or above; a bone-less body, marked Invinsible
            // above, is skipped here.
            if (offense.Offense > 0 && !defense.Invinsible && defense.Defense<1)
            {
                if (offense.Frustum.Contains(defense.Frustum) != ContainmentType.Disjoint)
                {
                    offense.Intersection = defense.Intersection = true;
                    var l = offense.Transform.Translation;
                    var r = defense.Transform.Translation;
                    var p = l + r; Vector3.Multiply(ref p, 0.5f, out p);
                    Vector3.Add(ref center, ref p, out center);
                    hits++;
                    return offense.Offense;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }
    }
}
