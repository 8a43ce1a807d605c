/*
 * Subclasses fill MenuEntries in their constructors, and this class handles the rest: moving the
 * selection, raising the chosen entry's Selected event and cancelling. The selected index is the
 * state that HandleInput and Draw share. Cancelling plays a sound and exits, and an entry can do
 * the same by subscribing the OnCancel overload to its Selected event.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Merger
{
    /// <summary>
    /// A screen with a title and a column of entries: up and down move the selector, A (Space,
    /// Enter) picks the entry, B (Escape) cancels.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        List<MenuEntry> menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Kept within 0 to Count - 1 by the modulo steps in HandleInput, which assume the list
        /// holds at least one entry.
        /// </summary>
        int selectedEntry = 0;
        string menuTitle;
        Texture2D selectedTex;

        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            selectedTex = ScreenManager.Game.Content.Load<Texture2D>("Images/MenuSelector");
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsMenuUp(ControllingPlayer))
            {
                Game1.playSound(2);
                // Adding Count - 1 instead of subtracting 1 keeps the value non-negative: with 5
                // entries, 0 becomes (0 + 4) % 5 = 4, the last entry.
                selectedEntry = (selectedEntry + menuEntries.Count - 1) % menuEntries.Count;
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                Game1.playSound(2);
                // From the last entry, 4 of 5, (4 + 1) % 5 wraps to 0.
                selectedEntry = (selectedEntry + 1) % menuEntries.Count;
            }

            PlayerIndex playerIndex;

            // Select wins over cancel in the same frame, and playerIndex is the player who
            // pressed, so a handler can give control of the next screen to that player.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                Game1.playSound(3);
                menuEntries[selectedEntry].OnSelectEntry(playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Subclasses override this to change what cancelling does; the event overload below goes
        /// through it too.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            Game1.playSound(0);
            ExitScreen();
        }

        /// <summary>
        /// Lets an entry's Selected event cancel the menu, as a Back entry does.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        /// <summary>
        /// Draws the title and the entries; they slide in from the left and out to the right.
        /// The selected entry is black on the selector.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Squaring eases the slide: at position 0.5 the menu is a quarter of half the width
            // away, 0.25 x 640 = 160 pixels on a 1280-wide viewport.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            float slide = transitionOffset * (viewport.Width / 2) * (ScreenState == ScreenState.TransitionOn ? -1 : 1);
            Color color = new Color(1f, 1f, 1f, TransitionAlpha);

            // NonPremultiplied blending suits colours built with a straight alpha, like the one
            // above, so the text fades with TransitionAlpha.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            Vector2 titlePosition = new Vector2(viewport.Width / 2 + slide, 60);
            spriteBatch.DrawString(font, menuTitle, titlePosition, color, 0, font.MeasureString(menuTitle) / 2, 1.25f, SpriteEffects.None, 0);

            Vector2 position = new Vector2(viewport.Width / 2 + slide, 220);
            for (int i = 0; i < menuEntries.Count; i++)
            {
                string text = menuEntries[i].Text;
                if (i == selectedEntry)
                    spriteBatch.Draw(selectedTex, position, null, color, 0, new Vector2(selectedTex.Width, selectedTex.Height) / 2, 1f, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, text, position, i == selectedEntry ? new Color(0, 0, 0, TransitionAlpha) : color, 0, font.MeasureString(text) / 2, 1f, SpriteEffects.None, 0);
                // Entries start at y = 220 and sit 70 apart, so the fifth is at y = 500.
                position.Y += 70;
            }

            spriteBatch.End();
        }
    }
}
