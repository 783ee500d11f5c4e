namespace RALRORIO
{
    /// <summary>
    /// Specifies the <see cref="Microsoft.Xna.Framework.Matrix"/> we should use when multiplying parents transformation
    /// with child transformation. 
    /// </summary>
    public enum BoneKind : byte
    {
        FloatingStatic,
        FloatingRotation,
        FloatingPosition,
        FloatingRotationPosition,

        Static = 1 << 2,
        Rotation,
        Position,
        RotationPosition,
    }
}
