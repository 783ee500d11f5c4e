/*
 * Plain data for one volume of a fighter: flags, offense and defense values, a transform, a
 * frustum and a bounds matrix, with no behavior.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace RALRORIO.Dragoon
{
    class Body
    {
        public bool Invinsible;
        public float Offense;
        public float Defense;
        public bool Intersection;

        public Matrix Transform = Matrix.Identity;
        public readonly BoundingFrustum Frustum = new BoundingFrustum(Matrix.Identity);
        public Matrix Bounds = Matrix.Identity;
    }
}
