/*
 * Enumerates key transitions and whether an input span is quick or charged.
 */
namespace RALRORIO.Dragoon
{
    public enum SerialInputKeyCommand
    {
        Released,
        Pressed,
        Down,
        Up
    }

    public enum SerialInputSpanCondition
    {
        Quick,
        Charge
    }
}
