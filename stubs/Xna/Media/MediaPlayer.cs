// Stand-in for XNA Framework 3.1: the media player, whose music never takes over from the game's.
namespace Microsoft.Xna.Framework.Media
{
    public static class MediaPlayer
    {
        public static bool GameHasControl
        {
            get { return true; }
        }
    }
}
