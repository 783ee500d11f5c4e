/*
 * The looks NonPhotoRealisticComponent can draw: edge outlines, a sketch overlay, or both. The
 * component picks one by SettingsIndex (4, ShiningEdge, during each round intro). No preset
 * turns the sketch on.
 */
namespace NonPhotoRealistic
{
    public class NonPhotoRealisticSettings
    {
        public readonly bool EnableEdgeDetect;
        public readonly float EdgeWidth;
        public readonly float EdgeIntensity;

        public readonly bool EnableSketch;
        public readonly bool SketchInColor;
        public readonly float SketchThreshold;
        public readonly float SketchBrightness;
        /// <summary>
        /// Seconds between two jitters of the sketch; 0 keeps it still.
        /// </summary>
        public readonly float SketchJitterSpeed;

        public NonPhotoRealisticSettings(bool enableEdgeDetect, float edgeWidth, float edgeIntensity)
        {
            this.EnableEdgeDetect = enableEdgeDetect;
            this.EdgeWidth = edgeWidth;
            this.EdgeIntensity = edgeIntensity;
        }

        /// <summary>
        /// 0 draws the scene as it is; 1 to 3 outline it ever more boldly; 4, ShiningEdge, draws
        /// thin bright edges.
        /// </summary>
        public static readonly NonPhotoRealisticSettings[] PresetSettings =
        {
            new NonPhotoRealisticSettings(false, 0, 0),
            new NonPhotoRealisticSettings(true, 1, 1),
            new NonPhotoRealisticSettings(true, 2, 1),
            new NonPhotoRealisticSettings(true, 3, 1),
            new NonPhotoRealisticSettings(true, 1, 2),
        };
    }
}
