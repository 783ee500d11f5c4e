/*
 * Holds the game's adjustable options as change-notifying properties with their starting values;
 * PageFeeder reads OwnerPlayer from an instance to pick the gamepad it polls.
 */
using Microsoft.Xna.Framework;

namespace RALRORIO.Dragoon
{
    internal class Settings
    {
        /// <summary>
        /// The fields are readonly, so the Property objects are never swapped out. Values change
        /// only through Value, which keeps every ValueChanged subscriber attached.
        /// </summary>
        public readonly Property<bool> VibrationEnabled = new Property<bool>(true);
        public readonly Property<bool> BloomVisible = new Property<bool>(true);
        public readonly Property<bool> Orthographic = new Property<bool>(false);
        public readonly Property<bool> ActorGuideVisible = new Property<bool>(false);
        public readonly Property<int> RoundWin = new Property<int>(3);
        public readonly Property<int> FramesPerRound = new Property<int>(5940);
        public readonly Property<bool> PerformanceInfoVisible = new Property<bool>(false);
        public readonly Property<PlayerIndex> OwnerPlayer = new Property<PlayerIndex>(PlayerIndex.One);
        public readonly Property<bool> EdgeVisible = new Property<bool>(false);
        public readonly Property<bool> ShadowVisible = new Property<bool>(true);
    }
}
