/*
 * An IInput that reads no device: Update does nothing, so its state never changes, and it always
 * reports the Auto brain kind.
 */
using Microsoft.Xna.Framework;

namespace RALRORIO.Dragoon
{
    class EmptyInput: IInput
    {
        readonly InputState state = new InputState();

        public InputState State
        {
            get { return state; }
        }

        public void Update()
        {
        }

        public BrainKind BrainKind
        {
            get { return BrainKind.Auto; }
        }
    }
}
