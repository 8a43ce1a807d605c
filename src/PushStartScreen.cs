/*
 * Shows a title made of six letter sprites and a prompt whose alpha pulses, and polls every
 * gamepad for a Start press. The first pad to press Start either hands its signed-in profile to
 * the game and opens the main menu under that player index, or opens the sign-in guide if nobody
 * is signed in there. Update moves pulse up and down between about 0 and 1, and Draw uses it
 * directly as the prompt's alpha.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Merger
{
    /// <summary>
    /// The title screen. It shows the game title and waits for a
    /// signed in player to press Start.
    /// </summary>
    class PushStartScreen : GameScreen
    {
        List<TitleLetter> titleList;
        Texture2D pressA;

        ContentManager content;

        float pulse;
        bool appearing;
        static object stateobj;
        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PushStartScreen()
        {
            // Only the on-transition is shortened; the screen keeps the default off-time.
            TransitionOnTime = TimeSpan.FromSeconds(0.1);
            pulse = 0;
            appearing = true;
        }

        /// <summary>
        /// Loads graphics content for this screen.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // The letters sit on one row at y 200, 150 px apart from x 300 to 1050.
            titleList = new List<TitleLetter>();
            titleList.Add(new TitleLetter(content.Load<Texture2D>("Images/Letter-M"), new Vector2(300, 200), 1f));
            titleList.Add(new TitleLetter(content.Load<Texture2D>("Images/Letter-E"), new Vector2(450, 200), .5f));
            titleList.Add(new TitleLetter(content.Load<Texture2D>("Images/Letter-R"), new Vector2(600, 200), 0));
            titleList.Add(new TitleLetter(content.Load<Texture2D>("Images/Letter-G"), new Vector2(750, 200), 1));
            titleList.Add(new TitleLetter(content.Load<Texture2D>("Images/Letter-E2"), new Vector2(900, 200), 0));
            titleList.Add(new TitleLetter(content.Load<Texture2D>("Images/Letter-R2"), new Vector2(1050, 200), 0));

            pressA = content.Load<Texture2D>("Images/PressA");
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

            // Every pad index is checked, because no player controls this screen yet.
            for (int playerIndex = 0; playerIndex < InputState.MaxInputs; playerIndex++)
            {
                GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

                if (gamePadState.IsButtonDown(Buttons.Start) && input.LastGamePadStates[playerIndex].IsButtonUp(Buttons.Start))
                {
                    // The indexer yields null when no profile is signed in on that pad, which
                    // selects the sign-in branch.
                    SignedInGamer signedInGamer = Gamer.SignedInGamers[(PlayerIndex)playerIndex];
                    
                    if (signedInGamer != null)
                    {
                        Game1.playSound(3);
                        // The main menu is added with this pad as its controlling player, and menu
                        // screens read that value through ControllingPlayer.Value.
                        Game1.gamerProfile = signedInGamer;
                        
                        Game1.openDeviceWithPlayer((PlayerIndex)playerIndex);
                        ScreenManager.AddScreen(new MainMenuScreen(), (PlayerIndex)playerIndex);
                    }
                    else
                    {
                        try
                        {
                            // Opening the guide while it is already showing would fail, so the
                            // call is made only when it is hidden. Any exception is discarded, and
                            // the title stays up for another Start press.
                            if (!Guide.IsVisible)
                            {
                                Guide.ShowSignIn(1, false);
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }
                    // Returning after the first pad whose Start was pressed means only one pad is
                    // acted on per frame.
                    return;
                }
            }
        }

        private static void GetDevice(IAsyncResult result)
        {
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the title screen and pulses the "press A" prompt.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Milliseconds is a whole number, so a 60 fps frame adds 0.016. Each fade therefore
            // takes about one second, and pulse can overshoot 1 or 0 by one step before it turns.
            if (appearing)
                pulse += (gameTime.ElapsedGameTime.Milliseconds / 1000f);
            else
                pulse -= (gameTime.ElapsedGameTime.Milliseconds / 1000f);

            // The direction flips only after crossing a bound, so alpha briefly leaves 0 to 1 and
            // is clamped by the float Color constructor.
            if (pulse > 1)
                appearing = false;

            if (pulse < 0)
                appearing = true;
        }

        /// <summary>
        /// Draws the title screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Draw something in the middle of the screen.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.NonPremultiplied);

            foreach (TitleLetter tl in titleList)
                tl.Draw(spriteBatch, gameTime, new Color(1f, 1f, 1f, TransitionAlpha));

            // The origin at the texture's centre places the prompt's centre at half the viewport
            // width, 500 px down.
            spriteBatch.Draw(pressA, new Vector2(viewport.Width / 2f, 500), pressA.Bounds, new Color(1f, 1f, 1f, pulse), 0f, new Vector2(pressA.Width / 2f, pressA.Height / 2f), 1f, SpriteEffects.None, 0f);

            spriteBatch.End();
        }
        #endregion
    }
}
