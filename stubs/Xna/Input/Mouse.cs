// Stand-in for XNA Framework 3.1: a mouse that stays where it was last put.
namespace Microsoft.Xna.Framework.Input
{
    public struct MouseState
    {
        public int X { get; internal set; }

        public int Y { get; internal set; }
    }

    public static class Mouse
    {
        private static MouseState state;

        public static MouseState GetState()
        {
            return state;
        }

        public static void SetPosition(int x, int y)
        {
            state = new MouseState { X = x, Y = y };
        }
    }
}
