/*
 * Builds two or three entries: Give Up is offered only in Endless mode, between Resume and Quit.
 * Resume cancels the menu the same way B does.
 */
#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace Merger
{
    /// <summary>
    /// Pauses the game: it covers the gameplay screen, which dims and hides the board meanwhile.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        GameSceneObject gameScene;

        public PauseMenuScreen(GameSceneObject gameScene, GameModes gameMode)
            : base("Paused")
        {
            this.gameScene = gameScene;

            MenuEntry resumeGameEntry = new MenuEntry("Resume Game");
            resumeGameEntry.Selected += OnCancel;
            MenuEntries.Add(resumeGameEntry);

            if (gameMode == GameModes.Endless)
            {
                MenuEntry giveUpEntry = new MenuEntry("Give Up");
                giveUpEntry.Selected += GiveUpEntrySelected;
                MenuEntries.Add(giveUpEntry);
            }

            MenuEntry quitGameEntry = new MenuEntry("Quit Game");
            quitGameEntry.Selected += QuitGameEntrySelected;
            MenuEntries.Add(quitGameEntry);
        }

        void GiveUpEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The scene is told to give up before the menu leaves; what happens next is up to the
            // scene.
            gameScene.GiveUp();
            ExitScreen();
        }

        void QuitGameEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Quitting replaces every screen, the gameplay one included, with the title and main
            // menu screens, and a fast load shows no Loading... text.
            LoadingScreen.Load(ScreenManager, false, ControllingPlayer,
                new BackgroundScreen(),
                new PushStartScreen(),
                new MainMenuScreen());
        }
    }
}
