/*
 * Shows the points a solved puzzle earned in a popup that fades in and out over 0.2 seconds and
 * leaves the stack by itself after two seconds, or when the controlling player presses menu
 * select. The score is fixed when the screen is built.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Merger
{
    /// <summary>
    /// Popup after a solved Endless puzzle with the points it gave: whole seconds left times the
    /// level, as GameSceneObject adds them. It closes by itself after two seconds, or on A.
    /// </summary>
    class ScoringBoxScreen : GameScreen
    {
        int points;
        float timeShown;
        Texture2D backgroundTexture;

        public ScoringBoxScreen(float scoreTimer, int level)
        {
            // The cast applies to scoreTimer alone, so its fraction is dropped before multiplying:
            // 12.9 seconds at level 3 gives 12 * 3 = 36.
            points = (int)scoreTimer * level;

            // As a popup it does not mark the screens beneath it as covered, so the board stays
            // drawn behind it.
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            backgroundTexture = ScreenManager.Game.Content.Load<Texture2D>("Images/score-counter-popup");
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            timeShown += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The IsExiting check skips ExitScreen once the screen is already exiting, as it is
            // while it fades out.
            if (timeShown > 2 && !IsExiting)
                ExitScreen();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
                ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            string text = "Puzzle solved!\n+" + points + " points";

            Vector2 position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, 360);
            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();
            // Both origins are half the drawn size, so the image and the text are centred on the
            // same point.
            spriteBatch.Draw(backgroundTexture, position, null, color, 0, new Vector2(backgroundTexture.Width, backgroundTexture.Height) / 2, 1f, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, color, 0, font.MeasureString(text) / 2, 1f, SpriteEffects.None, 0);
            spriteBatch.End();
        }
    }
}
