using Microsoft.Xna.Framework;

namespace RALRORIO.Framework
{
    /// <summary>
    /// A rotation and a position packed as two quaternions, the form the skinning shader reads.
    /// MatrixHelper.CreateFromDualQuaternion turns it back into a matrix.
    /// </summary>
    public struct DualQuaternion
    {
        public Quaternion Real;
        public Quaternion Dual;

        /// <summary>
        /// Real is the rotation. Dual is half of the position (as the quaternion (x, y, z, 0))
        /// multiplied by the rotation, so that 2 * Dual * conjugate(Real) gives the position back.
        /// </summary>
        public static void CreateFromRotationPosition(ref Quaternion rotation, ref Vector3 position, out DualQuaternion result)
        {
            Quaternion translation = new Quaternion(position.X, position.Y, position.Z, 0f);

            result.Real = rotation;
            Quaternion.Multiply(ref translation, ref rotation, out result.Dual);
            Quaternion.Multiply(ref result.Dual, 0.5f, out result.Dual);
        }
    }
}
