// Stand-in for XNA Framework 3.1: the guide of the billing and sign-in service; the game stays a trial and nothing is bought.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static bool isTrialMode = true;

        public static bool IsTrialMode
        {
            get { return isTrialMode; }
        }

        public static bool SimulateTrialMode { get; set; }

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.Out.WriteLine("marketplace " + player);
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
