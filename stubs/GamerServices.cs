// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices (Xbox sign-in and marketplace), which
// MonoGame does not have. It is not a rebuild of those services: there is one local, offline profile
// on PlayerIndex.One, it is not signed in to LIVE and may not buy anything, the Guide never shows an
// overlay and the marketplace never completes a purchase. The game always runs as a trial; only a
// test's own call to Guide.SimulateTrialMode may change that.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Game component that XNA needs for its gamer services; here there is nothing to run.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        /// <summary>
        /// No overlay is ever shown.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Unpaid: true unless a test has switched SimulateTrialMode off.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static bool SimulateTrialMode = true;

        /// <summary>
        /// There is no sign-in pane; the local profile on PlayerIndex.One is always signed in.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        /// <summary>
        /// There is no marketplace: nothing is bought.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent
        {
            get { return false; }
        }
    }

    public class SignedInGamer
    {
        public SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
            Privileges = new GamerPrivileges();
        }

        public string Gamertag { get; private set; }
        public PlayerIndex PlayerIndex { get; private set; }
        public GamerPrivileges Privileges { get; private set; }

        public bool IsSignedInToLive
        {
            get { return false; }
        }
    }

    public class SignedInGamerCollection
    {
        SignedInGamer localProfile = new SignedInGamer(Environment.UserName, PlayerIndex.One);

        /// <summary>
        /// The local profile on PlayerIndex.One; no one is signed in on the other pads.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return index == PlayerIndex.One ? localProfile : null; }
        }
    }

    public static class Gamer
    {
        public static readonly SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();
    }
}
