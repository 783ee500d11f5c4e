/*
 * The model's animation clip for each MotionKind: the clip named after the kind, looked up once.
 * A kind the model has no clip for gives null.
 */
namespace RALRORIO.Dragoon
{
    class Clips
    {
        readonly Animation[] items = new Animation[(byte)MotionKind.Maximum];

        public Clips(Animations animations)
        {
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = animations[EnumStrings<MotionKind>.Instance[i]];
            }
        }

        public Animation this[MotionKind kind]
        {
            get { return items[(byte)kind]; }
        }
    }
}
