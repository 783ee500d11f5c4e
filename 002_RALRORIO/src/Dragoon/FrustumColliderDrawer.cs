/*
 * Draws the frustums of both fighters' bodies inside one Begin/End batch, colouring each by its
 * state. A body whose state index is 0 is not drawn.
 */
using System;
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
    class FrustumColliderDrawer
    {
        private readonly FrustumCollider collider;
        private readonly BoundingFrustumDrawer drawer;

        public FrustumColliderDrawer(FrustumCollider collider, BoundingFrustumDrawer drawer)
        {
            this.collider = collider;
            this.drawer = drawer;
        }

        public void Draw()
        {
            drawer.Begin();
            Draw(collider.Left);
            Draw(collider.Right);
            drawer.End();
        }

        /// <summary>
        /// Must run between the drawer's Begin and End, because it draws with the pass those open.
        /// </summary>
        public void Draw(Actor actor)
        {
            foreach (var body in actor.Animator.Bodies)
            {
                int index = 0;
                // The index is a bit mask: 1 means vulnerable, 2 attacking and 4 intersecting. It
                // selects from colors, so an attacking, intersecting body gives 2+4=6, which is
                // (1,0,1).
                if (actor.MotionControl.Defense < 1 && body.Defense < 1 && !body.Invinsible) index++;
                if (actor.MotionControl.Offense > 0 && body.Offense > 0) index += 2;
                if (body.Intersection) index += 4;
                if (index != 0)
                {
                    drawer.Draw(body.Frustum, colors[index]);
                }
            }
        }

        public static readonly Vector3[] colors = new Vector3[]{
           new Vector3(0,0,0),
           new Vector3(0,1,0),
           new Vector3(1,0,0),
           new Vector3(1,1,0),

           new Vector3(0,0,1),
           new Vector3(0,1,1),
           new Vector3(1,0,1),
           new Vector3(1,1,1),
        };
    }
}
