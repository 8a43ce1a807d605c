/*
 * Shows a credits panel that slides in from the left, slides out to the right and fades with the
 * screen transition, and closes when the controlling player presses B. LoadContent builds the
 * screen's own content manager and loads a frame texture and a font. Draw uses only that texture's
 * size, to turn the viewport centre into the top-left corner that the three text blocks are placed
 * from.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
#endregion

namespace Merger
{
    class CreditsScreen : MenuScreen
    {
        ContentManager content;
        Texture2D creditsImage;
        SpriteFont gameFont;

        #region Initialization

        KeyboardState lastKeyboardState = new KeyboardState();
        GamePadState lastGamePadState = new GamePadState();

        /// <summary>
        /// Constructor.
        /// </summary>
        public CreditsScreen() : base("Credits")
        {
            // These durations drive TransitionPosition and TransitionAlpha, which Draw uses for
            // both the slide and the fade.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // The manager is created only once, so a second LoadContent reuses it, and
            // UnloadContent releases everything loaded through it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            base.LoadContent();

            // Load textures
            creditsImage = content.Load<Texture2D>("Images/HighScoreFrame");

            // Load fonts
            gameFont = content.Load<SpriteFont>("gamefont");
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

            // ControllingPlayer.Value throws if the screen was added without a controlling player,
            // so only that player's pad is read.
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            // Comparing with the previous frame's state makes the exit fire only on the frame B
            // goes down, not for as long as it is held.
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

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            // Squaring eases the slide: at TransitionPosition 0.5 the offset is 0.25, which moves
            // the panel 160 px on a 1280-wide viewport.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            Vector2 center = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2);

            // Transitioning on shifts the panel left, so it arrives from the left; any other
            // state, including going off, shifts it right.
            if (this.ScreenState == ScreenState.TransitionOn)
                center.X -= transitionOffset * (ScreenManager.GraphicsDevice.Viewport.Width / 2);
            else
                center.X += transitionOffset * (ScreenManager.GraphicsDevice.Viewport.Width / 2);
            // After this step, center is the top-left corner of a frame-sized box, and the text
            // offsets below are measured from it.
            center -= new Vector2(creditsImage.Width, creditsImage.Height) / 2;

            // With the NonPremultiplied blend set in Begin, white text at this alpha fades in and
            // out with the transition.
            Color backColor = new Color(1f, 1f, 1f, TransitionAlpha);

            spriteBatch.DrawString(gameFont, "Consept, Programming and Art:\nAlex Sample", center + new Vector2(150, 50), backColor);
            spriteBatch.DrawString(gameFont, "Music:\nChris Tester\n(music.example)", center + new Vector2(100, 200), backColor);
            spriteBatch.DrawString(gameFont, "Button Sprites:\nSam Placeholder\n(sprites.example)", center + new Vector2(500, 200), backColor);

            spriteBatch.End();
        }

        #endregion
    }
}
