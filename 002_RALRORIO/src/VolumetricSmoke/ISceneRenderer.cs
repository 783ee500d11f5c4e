using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RALRORIO.VolumetricSmoke;

/// <summary>
/// Interface used by objects supporting post processing effects
/// </summary>
internal interface ISceneRenderer
{
    /// <summary>
    /// The rendering function for the scene depth.
    /// </summary>
    void DrawDepth();

    /// <summary>
    /// The rendering function for the scene color.
    /// </summary>
    void DrawColor();

    /// <summary>
    /// The position, orientation, and scale of the object.
    /// </summary>
    Matrix World
    {
        get;
        set;
    }

    /// <summary>
    /// The Position, direction in which you is viewing 
    /// and orientation of the camera.
    /// </summary>
    Matrix View
    {
        get;
        set;
    }

    /// <summary>
    /// Determines how the scene is viewed. 
    /// Converts 3D world space into 2D viewport space.
    /// </summary>
    Matrix Projection
    {
        get;
        set;
    }
}
