/*
 * Polls gamepads for players One through Four in that order and returns the first whose given
 * button is held, or null when none is; the lowest-numbered player wins a tie.
 */
namespace RALRORIO.Dragoon.RingSelect
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;

    internal static class InputDetector
    {
        public static PlayerIndex? Find(Buttons buttons)
        {
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                if (GamePad.GetState(index).IsButtonDown(buttons))
                {
                    return index;
                }
            }

            return null;
        }
    }
}
