/*
 * Builds five entries in a fixed order, which is also their order on screen and in selection. Four
 * entries push a new screen on top, with the player who chose the entry as its controller. Endless
 * Mode either replaces the whole stack through a slow LoadingScreen or, in trial mode, sends the
 * player to the marketplace.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace Merger
{
    /// <summary>
    /// The main menu, reached from the title screen. B goes back to the title screen.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        public MainMenuScreen()
            : base("Main Menu")
        {
            MenuEntry endlessEntry = new MenuEntry("Endless Mode");
            MenuEntry levelEntry = new MenuEntry("Level Selector");
            MenuEntry howToPlayEntry = new MenuEntry("How To Play");
            MenuEntry medalsEntry = new MenuEntry("Medals");
            MenuEntry creditsEntry = new MenuEntry("Credits");

            endlessEntry.Selected += EndlessEntrySelected;
            // These screens are added over the menu, so the menu stays on the stack beneath them.
            levelEntry.Selected += delegate(object sender, PlayerIndexEventArgs e) { ScreenManager.AddScreen(new DifficultyMenuScreen(), e.PlayerIndex); };
            howToPlayEntry.Selected += delegate(object sender, PlayerIndexEventArgs e) { ScreenManager.AddScreen(new HowToPlayScreen(), e.PlayerIndex); };
            medalsEntry.Selected += delegate(object sender, PlayerIndexEventArgs e) { ScreenManager.AddScreen(new MedalsMenuScreen(), e.PlayerIndex); };
            creditsEntry.Selected += delegate(object sender, PlayerIndexEventArgs e) { ScreenManager.AddScreen(new CreditsScreen(), e.PlayerIndex); };

            MenuEntries.Add(endlessEntry);
            MenuEntries.Add(levelEntry);
            MenuEntries.Add(howToPlayEntry);
            MenuEntries.Add(medalsEntry);
            MenuEntries.Add(creditsEntry);
        }

        /// <summary>
        /// Endless Mode is not part of the trial: the trial gets the same marketplace answer as a
        /// locked level.
        /// </summary>
        void EndlessEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (!Guide.IsTrialMode)
            {
                // Passing true marks the load as slow, so Loading... is shown while every current
                // screen exits.
                LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(1));
            }
            else if (!Guide.IsVisible)
            {
                // Reached only while the Guide is not showing, so a second press cannot open it
                // again.
                SignedInGamer gamer = Gamer.SignedInGamers[e.PlayerIndex];
                // The marketplace opens only when both checks pass; otherwise a notice popup with
                // no Yes/No line is added.
                if (gamer.IsSignedInToLive && gamer.Privileges.AllowPurchaseContent)
                    Guide.ShowMarketplace(e.PlayerIndex);
                else
                    ScreenManager.AddScreen(new MessageBoxScreen2("This Profile can not use the Marketplace"), ControllingPlayer);
            }
        }
    }
}
