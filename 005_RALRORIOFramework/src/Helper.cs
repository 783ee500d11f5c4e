/*
 * Checks whether a player can buy the full game and opens the marketplace for them, reporting
 * failure as false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace RALRORIO.Framework
{
    public static partial class Helper
    {
        /// <summary>
        /// True only in trial mode with a signed-in gamer at that index who is allowed to purchase
        /// content.
        /// </summary>
        public static bool CanBuyGame(this PlayerIndex playerIndex)
        {
            if (!Guide.IsTrialMode)
                return false;
            SignedInGamer g = Gamer.SignedInGamers[playerIndex];
            return g != null && g.Privileges.AllowPurchaseContent;
        }

        public static bool TryShowMarketplace(this PlayerIndex playerIndex)
        {
            if (!CanBuyGame(playerIndex))
                return false;
            if (Guide.IsVisible)
                return false;
            try
            {
                // Any exception here is swallowed and reported as false.
                Guide.ShowMarketplace(playerIndex);
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
