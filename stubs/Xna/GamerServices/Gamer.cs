// Stand-in for XNA Framework 3.1: a signed-in gamer for every player, allowed to purchase content.
namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer()
        {
        }

        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    public class SignedInGamerCollection
    {
        private readonly SignedInGamer[] gamers = { new SignedInGamer(), new SignedInGamer(), new SignedInGamer(), new SignedInGamer() };

        internal SignedInGamerCollection()
        {
        }

        public SignedInGamer this[PlayerIndex index]
        {
            // Every player index yields a gamer here; XNA returns null for a player who is not
            // signed in.
            get { return this.gamers[(int)index]; }
        }
    }

    public class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }
}
