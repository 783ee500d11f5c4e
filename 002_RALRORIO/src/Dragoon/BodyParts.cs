/*
 * Looks up a character model's attach-point bones by name once and hands them out by BodyPart. The
 * constructor fills a 36-slot array from bone names prefixed with "anchor_". The indexer reads a
 * slot by the BodyPart's numeric value, so that value must equal the name's position in boneNames.
 * Two static arrays list groups of parts for callers to iterate over.
 */
using RALRORIO.XModel;

namespace RALRORIO.Dragoon
{
    class BodyParts
    {
        readonly Bone[] bones = new Bone[(int)BodyPart.Maximum];
        /// <summary>
        /// Order matters: slot i of bones is found from name i here and read back through BodyPart
        /// value i.
        /// </summary>
        readonly string[] boneNames =
        {
            "Head",
            "Neck",
            "ShoulderL",
            "ShoulderR",
            "UArmL",
            "UArmR",
            "LArmL",
            "LArmR",
            "HandL",
            "HandR",
            "WeaponL",
            "WeaponR",
            "FingersL",
            "FingersR",
            "Chest",
            "Abdomen",
            "Waist",
            "Hip",
            "ULegL",
            "ULegR",
            "LLegL",
            "LLegR",
            "FootL",
            "FootR",
            "ToeL",
            "ToeR",
            "BustL",
            "BustR",
            "Thumb1L",
            "Thumb1R",
            "Finger11L",
            "Finger11R",
            "Finger12L",
            "Finger12R",
            "Finger13L",
            "Finger13R"
        };
        public BodyParts(SkinModel model)
        {
            for (int i = 0; i < bones.Length; ++i)
            {
                // Any exception from the lookup is swallowed, so a model lacking one of these
                // bones still loads and that slot stays null.
                try
                {
                    bones[i] = model.Bones["anchor_" + boneNames[i]];
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns null for a part the model did not have, so callers must check.
        /// </summary>
        public Bone this[BodyPart bodyPart]
        {
            get { return bones[(int)bodyPart]; }
        }

        /// <summary>
        /// Every part once, in alphabetical order rather than slot order.
        /// </summary>
        public static readonly BodyPart[] All = new BodyPart[]
        {
            BodyPart.Abdomen,
            BodyPart.BustL,
            BodyPart.BustR,
            BodyPart.Chest,
            BodyPart.Finger11L,
            BodyPart.Finger11R,
            BodyPart.Finger12L,
            BodyPart.Finger12R,
            BodyPart.Finger13L,
            BodyPart.Finger13R,
            BodyPart.FingersL, 
            BodyPart.FingersR,
            BodyPart.FootL,
            BodyPart.FootR,
            BodyPart.HandL,
            BodyPart.HandR,
            BodyPart.Head,
            BodyPart.Hip,
            BodyPart.LArmL,
            BodyPart.LArmR,
            BodyPart.LLegL,
            BodyPart.LLegR,
            BodyPart.Neck,
            BodyPart.ShoulderL,
            BodyPart.ShoulderR,
            BodyPart.Thumb1L,
            BodyPart.Thumb1R,
            BodyPart.ToeL,
            BodyPart.ToeR,
            BodyPart.UArmL,
            BodyPart.UArmR,
            BodyPart.ULegL,
            BodyPart.ULegR,
            BodyPart.Waist,
            BodyPart.WeaponL,
            BodyPart.WeaponR
        };
        /// <summary>
        /// The upper and lower legs, feet and toes of both sides.
        /// </summary>
        public static readonly BodyPart[] Kick = new BodyPart[]
        {
            BodyPart.ULegL,
            BodyPart.ULegR,
            BodyPart.LLegL,
            BodyPart.LLegR,
            BodyPart.FootL,
            BodyPart.FootR,
            BodyPart.ToeL,
            BodyPart.ToeR
        };
    }
}
