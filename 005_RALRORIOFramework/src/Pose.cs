/*
 * Position and rotation of a bone, turned into a matrix by building the rotation and then
 * overwriting the translation row.
 */
using Microsoft.Xna.Framework;

namespace RALRORIO.Framework
{
    public struct Pose
    {
        public Vector3 Position;
        public Quaternion Rotation;

        public Matrix Transform 
        {
            get
            {
                Matrix m;
                Matrix.CreateFromQuaternion(ref Rotation, out m);
                m.Translation = Position;
                return m;
            }
        }
    }
}
