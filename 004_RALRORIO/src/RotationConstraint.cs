/*
 * Limits a rotation to per-axis angle ranges by working in quaternion log space. The constructor
 * builds an axis rotation at each bound and takes its log. It stores the per-axis minimum and
 * maximum, the half-range size and the center as quaternions with zero W. Clamp moves a rotation
 * into log space and scales its offset from the center by the inverse size, so the allowed region
 * becomes unit length. It pulls any point beyond that length back onto it, then maps the result
 * back with Exp.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using QuaternionHelper = RALRORIO.Framework.QuaternionHelper;

namespace RALRORIO
{
    public class RotationConstraint
    {
        // Rotation parameters are in range [-pi,pi]
        public static RotationConstraint CreateUnrestricted()
        {
            // Uses the widest bound on each axis.
            return new RotationConstraint(-MathHelper.Pi, -MathHelper.Pi, -MathHelper.Pi,
                                               MathHelper.Pi, MathHelper.Pi, MathHelper.Pi);
        }

        static Vector3 xaxis = Vector3.UnitX;
        static Vector3 yaxis = Vector3.UnitY;
        static Vector3 zaxis = Vector3.UnitZ;
        [ContentSerializer]
        Quaternion min;
        [ContentSerializer]
        Quaternion max;
        [ContentSerializer]
        Quaternion size;
        [ContentSerializer]
        Quaternion center;

        /// <summary>
        /// Leaves every field zero; Clamp then zeroes each axis offset and returns the exponential
        /// of a zero quaternion.
        /// </summary>
        internal RotationConstraint()
        {

        }

        public RotationConstraint(float minx, float miny, float minz,
                                  float maxx, float maxy, float maxz)
        {
            Quaternion minX, maxX;
            Quaternion.CreateFromAxisAngle(ref xaxis, minx, out minX);
            Quaternion.CreateFromAxisAngle(ref xaxis, maxx, out maxX);

            Quaternion minY, maxY;
            Quaternion.CreateFromAxisAngle(ref yaxis, miny, out minY);
            Quaternion.CreateFromAxisAngle(ref yaxis, maxy, out maxY);

            Quaternion minZ, maxZ;
            Quaternion.CreateFromAxisAngle(ref zaxis, minz, out minZ);
            Quaternion.CreateFromAxisAngle(ref zaxis, maxz, out maxZ);

            QuaternionHelper.Log(ref minX, out minX);
            QuaternionHelper.Log(ref maxX, out maxX);
            QuaternionHelper.Log(ref minY, out minY);
            QuaternionHelper.Log(ref maxY, out maxY);
            QuaternionHelper.Log(ref minZ, out minZ);
            QuaternionHelper.Log(ref maxZ, out maxZ);

            // Keeps only the component that lies along each axis from that axis's log.
            this.min = new Quaternion(minX.X, minY.Y, minZ.Z, 0);
            this.max = new Quaternion(maxX.X, maxY.Y, maxZ.Z, 0);
            // e.g. bounds of -1 and 3 on one component give a size of 2 and a center of 1.
            this.size = (this.max - this.min) * 0.5f;
            this.center = (this.max + this.min) * 0.5f;
        }

        public Quaternion Clamp(Quaternion value)
        {
            QuaternionHelper.Log(ref value, out value);
            Quaternion v;
            Quaternion.Subtract(ref value, ref this.center, out v);

            // A zero-width axis multiplies by 0 instead of dividing by zero, so that component
            // snaps to the center.
            v.X *= this.size.X == 0 ? 0 : 1 / this.size.X;
            v.Y *= this.size.Y == 0 ? 0 : 1 / this.size.Y;
            v.Z *= this.size.Z == 0 ? 0 : 1 / this.size.Z;

            float lengthSquared = v.LengthSquared();

            // A value inside unit length passes unchanged, and one outside is scaled down to it,
            // e.g. a scaled offset (2, 0, 0, 0) has a squared length of 4 and becomes (1, 0, 0,
            // 0), the edge of the range. Because the length covers all axes together, the limits
            // act jointly, not per axis.
            if (lengthSquared > 1)
                v.Normalize();

            v.X *= this.size.X;
            v.Y *= this.size.Y;
            v.Z *= this.size.Z;
            Quaternion.Add(ref v, ref this.center, out v);
            QuaternionHelper.Exp(ref v, out v);
            return v;
        }
    }
}
