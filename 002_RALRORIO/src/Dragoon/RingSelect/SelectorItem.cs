/*
 * Describes an item that a RingSelectors owner displays, with an object Tag, world, view and
 * projection matrices, a selection flag, LoadContent, and Draw for a given selector index.
 */
using Microsoft.Xna.Framework;

namespace RALRORIO.Dragoon.RingSelect;

internal interface SelectorItem
{
    RingSelectors Owner
    {
        get;
        set;
    }

    /// <summary>
    /// Tag can hold any object chosen by the caller.
    /// </summary>
    object Tag
    {
        get;
        set;
    }

    Matrix World
    {
        get;
        set;
    }


    Matrix View
    {
        get;
        set;
    }


    Matrix Projection
    {
        get;
        set;
    }

    bool IsSelected
    {
        get;
        set;
    }

    void LoadContent();

    void Draw(int selectorIndex);
}
