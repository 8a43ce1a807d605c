/*
 * Builds a menu with one entry per string in Game1.difficulty, followed by a Back entry. Choosing
 * a difficulty pushes a LevelMenuScreen for that entry, and Back closes this screen through the
 * base cancel handler.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Merger
{
    class DifficultyMenuScreen : MenuScreen
    {
        public DifficultyMenuScreen()
            : base("Difficulty Selector")
        {

            // Create our menu entries.

            foreach (string difficulty in Game1.difficulty)
            {
                MenuEntry level = new MenuEntry(difficulty);
                level.Selected += DifficultyEntrySelected;
                MenuEntries.Add(level);
            }

            SetMenuEntryText();


            MenuEntry backEntry = new MenuEntry("Back");

            backEntry.Selected += OnCancel;
            MenuEntries.Add(backEntry);


        }

        private void SetMenuEntryText()
        {
        }


        void DifficultyEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The sender's text is the difficulty name, so the level screen receives exactly the
            // label the player picked.
            ScreenManager.AddScreen(new LevelMenuScreen(((MenuEntry)sender).Text), e.PlayerIndex);
        }
    }
}
