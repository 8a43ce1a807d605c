/*
 * The popup lasts about three and a half seconds: half a second sliding in, three seconds counted
 * from its first update, then half a second fading off before ExitScreen's transition removes it.
 * Medal data is read only once, on the first update, and never written here.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Merger
{
    /// <summary>
    /// Popup for an earned medal: the award image and the medal's name. It leaves by itself.
    /// </summary>
    class MedalsPopup : GameScreen
    {
        Medal medal;
        string medalName;
        float timeShown;
        Texture2D award;
        Texture2D frame;

        public MedalsPopup(Medal medal)
        {
            this.medal = medal;

            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            award = ScreenManager.Game.Content.Load<Texture2D>("Images/award");
            frame = ScreenManager.Game.Content.Load<Texture2D>("Images/score-counter-popup");
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Game1.DoSaveMedalData adds this popup while it is still writing the medal file, so
            // the name is looked up afterwards, on the first update.
            if (medalName == null)
            {
                // Set to empty first so the lookup runs only once, even when no saved entry
                // matches and the name stays empty.
                medalName = "";
                // Scans the whole list, so if the same medal appears twice the last entry's name
                // wins.
                foreach (MedalData m in Game1.DoLoadMedalData())
                {
                    if (m.mMedal == medal)
                        medalName = m.mMedalName;
                }
            }

            timeShown += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The IsExiting check stops ExitScreen from being called again on every frame of the
            // off transition.
            if (timeShown > 3 && !IsExiting)
                ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            string text = "Medal earned!\n" + medalName;

            // Centred horizontally at a fixed height of 600 pixels, whatever the viewport height.
            Vector2 position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, 600);
            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();
            spriteBatch.Draw(frame, position, null, color, 0, new Vector2(frame.Width, frame.Height) / 2, 1f, SpriteEffects.None, 0);
            // The award's left edge sits 32 pixels inside the frame's left edge, and the award is
            // centred vertically on the same point as the frame.
            spriteBatch.Draw(award, position - new Vector2(frame.Width / 2 - 32, award.Height / 2), color);
            // Both lines of text are centred together as one block, 60 pixels right of the frame's
            // centre.
            spriteBatch.DrawString(font, text, position + new Vector2(60, 0), color, 0, font.MeasureString(text) / 2, 1f, SpriteEffects.None, 0);
            spriteBatch.End();
        }
    }
}
