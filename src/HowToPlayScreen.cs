/*
 * Runs a paged tutorial of six text pages, with images beside pages 1 to 3. The frame index is
 * shared: HandleInput advances it on A, and Draw reads it to pick the text, the optional image and
 * the layout. Pressing A past the last page or pressing B at any time exits the screen. Draw
 * clamps the index so the last page stays visible while the screen slides out.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
#endregion

namespace Merger
{
    class HowToPlayScreen : MenuScreen
    {
        ContentManager content;
        Texture2D menuFrame, howToPlay;
        List<Texture2D> howToPlayFrames;
        List<String> howToPlayStrings;

        int frame;

        #region Initialization

        KeyboardState lastKeyboardState = new KeyboardState();
        GamePadState lastGamePadState = new GamePadState();

        /// <summary>
        /// Constructor.
        /// </summary>
        public HowToPlayScreen() : base("How To Play")
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            base.LoadContent();

            // Load textures.
            howToPlay = content.Load<Texture2D>("Images/HowToPlay");

            // Entries line up by index with howToPlayStrings, and a null entry marks a text-only
            // page. Count here sets the page count, so both lists must stay the same length,
            // because Draw indexes the strings by the same value.
            howToPlayFrames = new List<Texture2D>();
            howToPlayFrames.Add(null);
            howToPlayFrames.Add(content.Load<Texture2D>("Images/Page1"));
            howToPlayFrames.Add(content.Load<Texture2D>("Images/Page2"));
            howToPlayFrames.Add(content.Load<Texture2D>("Images/Page3"));
            howToPlayFrames.Add(null);
            howToPlayFrames.Add(null);

            howToPlayStrings = new List<String>();
            howToPlayStrings.Add("Hi there, I'm Professor Blob and\nI'm about to teach you about Merger.\n\nThe object of the game is to merge\nall the blobs into a single blob.");
            howToPlayStrings.Add("To make a merge you first select\na blob and by holding down the\nA-button you can drag the blog to\nanother blob with the left thumb stick.\n\nIf you want to undo a merge just\npress the B-button.");
            howToPlayStrings.Add("A valid merge can be horizontal,\nvertical or diagonal.\nThere need to be one (and only one)\nempty space between them.");
            howToPlayStrings.Add("Some blobs looks a little different.\nThis means that they are actually two\nblobs in one.\n\nSo even if you make a merge with it,\nthere will still be one blob left at it's\nplace.");
            howToPlayStrings.Add("Endless Mode:\nRandomly generates puzzles for you to\nsolve under a time limit.\nEvery time you solve a puzzle you\nregain a little time.\nSee how high score you can get with\nthree lives.");
            howToPlayStrings.Add("Level Selector:\nHere you have access to 60 pre-made\nlevels in three difficulties.\nIn this mode there is no time limit or\nlives, you can take the time you need.\n\nI recommend you start with this mode.");

            // Resetting on every load makes the tutorial start from the first page each time the
            // screen is opened.
            frame = 0;
        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            int playerIndex = (int)ControllingPlayer.Value;

            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            if (gamePadState.IsButtonDown(Buttons.A) && input.LastGamePadStates[playerIndex].IsButtonUp(Buttons.A))
            {
                // While the screen is sliding in or out, A is ignored. This keeps the opening
                // press from skipping a page, and after the exit starts it keeps frame from
                // growing further.
                if (TransitionPosition > 0)
                    return;

                Game1.playSound(2);

                // On the sixth page frame goes from 5 to 6, which equals Count, so the screen
                // exits. frame stays 6 during the slide-out.
                frame++;
                if (frame >= howToPlayFrames.Count())
                {
                    ExitScreen();
                }
            }

            // B leaves from any page and, unlike A, is not blocked during a transition.
            if (gamePadState.IsButtonDown(Buttons.B) && input.LastGamePadStates[playerIndex].IsButtonUp(Buttons.B))
            {
                Game1.playSound(0);

                ExitScreen();
            }

            lastGamePadState = gamePadState;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // With frame at 6 during the exit, f becomes 5, so the last page keeps showing instead
            // of indexing past the lists.
            int f = frame;
            if (f >= howToPlayFrames.Count())
                f = howToPlayFrames.Count() - 1;

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            Vector2 center = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2);

            if (this.ScreenState == ScreenState.TransitionOn)
                center.X -= transitionOffset * (ScreenManager.GraphicsDevice.Viewport.Width / 2);
            else
                center.X += transitionOffset * (ScreenManager.GraphicsDevice.Viewport.Width / 2);

            Color backColor = new Color(1f, 1f, 1f, TransitionAlpha);
            // The text is black and fades with the same transition alpha as the images.
            Color fontColor = new Color(0f, 0f, 0f, TransitionAlpha);

            // Pages 1 to 3 push the text frame 200 px right to make room for their image, and the
            // text-only pages sit 20 px left; every page drops 30 px.
            Vector2 framePosition = center - new Vector2(howToPlay.Width, howToPlay.Height) / 2 + new Vector2((f >= 1 && f <= 3) ? 200 : -20, 30);
            spriteBatch.Draw(howToPlay, framePosition, backColor);

            // The page image is centred on the viewport, then moved 300 px left and 30 px up, into
            // the space cleared on the left.
            if (howToPlayFrames[f] != null)
                spriteBatch.Draw(howToPlayFrames[f], center - new Vector2(howToPlayFrames[f].Width, howToPlayFrames[f].Height) / 2 - new Vector2(300, 30), backColor);

            SpriteFont font = ScreenManager.Font;
            // The text is inset 30 px right and 15 px down inside the text frame, so it moves with
            // the frame's page-dependent offset.
            spriteBatch.DrawString(font, howToPlayStrings[f], framePosition + new Vector2(30, 15), fontColor);

            spriteBatch.End();
        }

        #endregion
    }
}
