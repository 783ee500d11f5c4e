// Stand-in for XNA Framework 3.1: the time of a fixed-step frame.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public TimeSpan ElapsedGameTime { get; internal set; }

        public TimeSpan TotalGameTime { get; internal set; }
    }
}
