/*
 * Everything with a side effect happens once, in LoadContent: the score is saved, the medal check
 * is made and the table is read back. They run in that order so the table drawn can already hold
 * this run. After that, Draw only shows the table and input only closes the screen.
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
    /// The end of an Endless run: saves the score under the player's gamertag, awards Beat The
    /// Creator when it beats the creator's 49984, and shows the ten best. A or B goes back to the
    /// main menu beneath it.
    /// </summary>
    class HighscoreScreen : GameScreen
    {
        /// <summary>
        /// The check is a strict greater-than, so a tie at 49984 earns nothing and 49985 earns the
        /// medal.
        /// </summary>
        public const int CREATOR_SCORE = 49984;

        int score;
        /// <summary>
        /// Filled once in LoadContent and never refreshed; Draw lists every entry it holds, one row
        /// each.
        /// </summary>
        List<SaveGameData> scores;
        Texture2D frame;

        public HighscoreScreen(int score)
        {
            this.score = score;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            frame = ScreenManager.Game.Content.Load<Texture2D>("Images/HighScoreFrame");

            // With no signed-in profile the score is still saved, under the name Guest.
            string name = (Game1.gamerProfile != null) ? Game1.gamerProfile.Gamertag : "Guest";
            Game1.DoSaveGame(new SaveGameData { PlayerName = name, Score = score });
            if (score > CREATOR_SCORE)
                Game1.DoSaveMedalData(Medal.BEAT_HIGHSCORE, ScreenManager, ControllingPlayer);

            // Read after the save so the score just written can appear in the list.
            scores = Game1.DoLoadGame();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // Either button closes the screen the same way; the index of the player who pressed is
            // not used.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex) || input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                Game1.playSound(0);
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            SpriteFont fontSmall = ScreenManager.FontSmall;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Centres the frame: with a 1280x720 viewport and a 600x500 frame the corner is (340,
            // 110).
            Vector2 corner = (new Vector2(viewport.Width, viewport.Height) - new Vector2(frame.Width, frame.Height)) / 2;
            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();
            spriteBatch.Draw(frame, corner, color);
            spriteBatch.DrawString(font, "Your score: " + score, corner + new Vector2(40, 20), color);
            for (int i = 0; i < scores.Count; i++)
            {
                // Rows start 80 pixels below the frame's corner and are 38 apart, so the tenth row
                // (i = 9) sits at 80 + 342 = 422.
                Vector2 line = corner + new Vector2(80, 80 + 38 * i);
                spriteBatch.DrawString(fontSmall, (i + 1) + ".", line, color);
                spriteBatch.DrawString(fontSmall, scores[i].PlayerName, line + new Vector2(60, 0), color);
                spriteBatch.DrawString(fontSmall, scores[i].Score.ToString(), line + new Vector2(500, 0), color);
            }
            spriteBatch.End();
        }
    }
}
