// Stand-in for XNA Framework 3.1: BoundingFrustum, the clip volume of a view-projection matrix
// (-w <= x, y <= w and 0 <= z <= w for row vectors).
using static Microsoft.Xna.Framework.NumericsBridge;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only Contains(BoundingFrustum) is offered here. XNA's BoundingFrustum also tests boxes,
    /// spheres, points and rays, and exposes its planes and corners.
    /// </summary>
    public class BoundingFrustum
    {
        private Matrix matrix;
        // Each plane is (a, b, c, d) with a*x + b*y + c*z + d >= 0 on the inside.
        private readonly SN.Vector4[] planes = new SN.Vector4[6];
        private readonly SN.Vector3[] corners = new SN.Vector3[8];

        public BoundingFrustum(Matrix value)
        {
            this.Matrix = value;
        }

        public Matrix Matrix
        {
            get { return this.matrix; }
            set
            {
                this.matrix = value;
                var column1 = new SN.Vector4(value.M11, value.M21, value.M31, value.M41);
                var column2 = new SN.Vector4(value.M12, value.M22, value.M32, value.M42);
                var column3 = new SN.Vector4(value.M13, value.M23, value.M33, value.M43);
                var column4 = new SN.Vector4(value.M14, value.M24, value.M34, value.M44);
                this.planes[0] = column3;
                this.planes[1] = column4 - column3;
                this.planes[2] = column4 + column1;
                this.planes[3] = column4 - column1;
                this.planes[4] = column4 + column2;
                this.planes[5] = column4 - column2;

                SN.Matrix4x4 inverse;
                SN.Matrix4x4.Invert(AsNumerics(ref value), out inverse);
                for (int i = 0; i < 8; i++)
                {
                    var clip = new SN.Vector4((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? 0f : 1f, 1f);
                    var corner = SN.Vector4.Transform(clip, inverse);
                    this.corners[i] = new SN.Vector3(corner.X, corner.Y, corner.Z) / corner.W;
                }
            }
        }

        public ContainmentType Contains(BoundingFrustum frustum)
        {
            if (this.IsSeparated(frustum.corners) || frustum.IsSeparated(this.corners))
            {
                return ContainmentType.Disjoint;
            }
            foreach (var plane in this.planes)
            {
                foreach (var corner in frustum.corners)
                {
                    if (Distance(plane, corner) < 0f)
                    {
                        return ContainmentType.Intersects;
                    }
                }
            }
            return ContainmentType.Contains;
        }

        // True when one of these planes has every given point outside it.
        private bool IsSeparated(SN.Vector3[] points)
        {
            foreach (var plane in this.planes)
            {
                bool allOutside = true;
                foreach (var point in points)
                {
                    if (Distance(plane, point) >= 0f)
                    {
                        allOutside = false;
                        break;
                    }
                }
                if (allOutside)
                {
                    return true;
                }
            }
            return false;
        }

        private static float Distance(SN.Vector4 plane, SN.Vector3 point)
        {
            return plane.X * point.X + plane.Y * point.Y + plane.Z * point.Z + plane.W;
        }
    }
}
