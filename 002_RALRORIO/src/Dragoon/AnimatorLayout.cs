/*
 * Places a fighter's model where it is seen. In a fight the model stands at its world matrix; while
 * the camera's Transit rises toward 1 (the round intro), the model moves to the bust shot, a
 * close-up pose given by BustShotRotation and BustShotPosition, eased as the camera is. The layout
 * only reads the Transit: the camera updates it.
 */
using Microsoft.Xna.Framework;

namespace RALRORIO.Dragoon
{
    class AnimatorLayout
    {
        public Transit Transit;
        public Matrix VisualWorld = Matrix.Identity;
        public Quaternion BustShotRotation = Quaternion.Identity;
        /// <summary>
        /// One bust-shot position per whole step of Transit.Amount from -1 to 2.
        /// </summary>
        public readonly Vector3[] BustShotPosition = new Vector3[4];

        public AnimatorLayout(Animator animator)
        {
        }

        public void Apply(Matrix world)
        {
            float amount = MathHelper.SmoothStep(0, 1, this.Transit.OutputAmount);
            if (amount == 0)
            {
                this.VisualWorld = world;
                return;
            }
            Quaternion rotation;
            Quaternion.CreateFromRotationMatrix(ref world, out rotation);
            Quaternion.Slerp(ref rotation, ref this.BustShotRotation, amount, out rotation);
            Vector3 position = world.Translation;
            Vector3 bustShotPosition = this.BustShotPosition[(int)MathHelper.Clamp(this.Transit.Amount + 1, 0, 3)];
            Vector3.Lerp(ref position, ref bustShotPosition, amount, out position);
            Matrix.CreateFromQuaternion(ref rotation, out this.VisualWorld);
            this.VisualWorld.Translation = position;
        }
    }
}
