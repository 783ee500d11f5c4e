// Stand-in for XNA Framework 3.1: the four players' indices.
namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four,
    }
}
