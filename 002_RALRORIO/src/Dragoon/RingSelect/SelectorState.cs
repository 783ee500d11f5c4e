/*
 * Selector states; Unused is set to zero, so it is the enum's default value.
 */
namespace RALRORIO.Dragoon.RingSelect;

internal enum SelectorState
{
    Unused = 0,

    Inactivated,

    Activated,

    Completed
}
