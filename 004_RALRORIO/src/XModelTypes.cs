/*
 * Small model data types: a choice of rotation unit, and a material's Texture and Normal textures.
 */
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO
{
    public enum RotationUnit : byte
    {
        Radian,
        Degree
    }
    
    public struct XModelMaterial
    {
        public Texture2D Texture;
        public Texture2D Normal;
    }
}
