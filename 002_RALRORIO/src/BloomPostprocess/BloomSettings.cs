/*
 * The values BloomComponent reads on every Draw: how bright a pixel must be to glow, how far the
 * glow spreads, and how strong and how saturated the glow and the scene are when combined.
 */
namespace BloomPostprocess
{
    public class BloomSettings
    {
        /// <summary>
        /// Brightness (0 to 1) below which a pixel does not glow.
        /// </summary>
        public readonly float BloomThreshold;

        /// <summary>
        /// Spread of the gaussian blur; it must stay above zero.
        /// </summary>
        public readonly float BlurAmount;

        public readonly float BloomIntensity;
        public readonly float BaseIntensity;
        public readonly float BloomSaturation;
        public readonly float BaseSaturation;

        public BloomSettings(float bloomThreshold, float blurAmount,
            float bloomIntensity, float baseIntensity,
            float bloomSaturation, float baseSaturation)
        {
            this.BloomThreshold = bloomThreshold;
            this.BlurAmount = blurAmount;
            this.BloomIntensity = bloomIntensity;
            this.BaseIntensity = baseIntensity;
            this.BloomSaturation = bloomSaturation;
            this.BaseSaturation = baseSaturation;
        }

        /// <summary>
        /// The game uses preset 0: the bright half of the scene glows softly over the scene as it
        /// is.
        /// </summary>
        public static readonly BloomSettings[] PresetSettings =
        {
            new BloomSettings(0.5f, 4, 1, 1, 1, 1),
        };
    }
}
