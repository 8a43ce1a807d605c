/*
 * The popup reports the player's answer through events and then always closes itself, so the
 * caller decides the outcome in its handlers. Handlers run before ExitScreen, while the box is
 * still on the stack. Draw dims what lies beneath and sizes a frame around the measured text.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Merger
{
    /// <summary>
    /// A popup question: A (Space, Enter) raises Accepted, B (Escape) raises Cancelled, and either
    /// closes it.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        string message;
        Texture2D backgroundTexture;

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        public MessageBoxScreen(string message)
            : this(message, true)
        {
        }

        public MessageBoxScreen(string message, bool includeUsageText)
        {
            // The usage line adds three lines below the message; MessageBoxScreen2 passes false to
            // show the message alone.
            this.message = includeUsageText ? message + "\n\nA: Yes      B: No" : message;

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            backgroundTexture = ScreenManager.Game.Content.Load<Texture2D>("Images/score-counter-popup");
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raised only if something subscribed; with no handler, A just closes the box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        /// <summary>
        /// Darkens the screens beneath and draws the message centred on its frame.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // At full alpha this darkens by 2/3; halfway through a transition, by 1/3.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (new Vector2(viewport.Width, viewport.Height) - textSize) / 2;
            // The frame pads the text by 32 pixels on each side and 24 above and below, so a
            // 400x60 text gets a 464x108 frame.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 32, (int)textPosition.Y - 24,
                                                          (int)textSize.X + 64, (int)textSize.Y + 48);

            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();
            spriteBatch.Draw(backgroundTexture, backgroundRectangle, color);
            spriteBatch.DrawString(font, message, textPosition, color);
            spriteBatch.End();
        }
    }
}
