// Stand-in for XNA Framework 3.1: the storage namespace, imported by the game but not used.
namespace Microsoft.Xna.Framework.Storage
{
    internal static class Storage
    {
    }
}
