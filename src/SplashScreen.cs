/*
 * Shows a centered logo that grows and fades in over a black screen. After three seconds it
 * replaces itself with the background and push-start screens.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Merger
{
    class SplashScreen : GameScreen
    {
        Texture2D splashScreen;
        ContentManager content;
        /// <summary>
        /// Seconds elapsed since the first update; drives both the timeout and the animation.
        /// </summary>
        float time = 0.0f;

        public SplashScreen()
        {
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }
        public override void LoadContent()
        {

            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            splashScreen = content.Load<Texture2D>("Images/SoldeMex");


        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                               bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Milliseconds is only the millisecond component of the frame time, which equals the
            // whole elapsed time for frames shorter than a second.
            time += gameTime.ElapsedGameTime.Milliseconds / 1000.0f;
            if (time > 3)
            {
                // The following screens are added before this one is removed, so they are in place
                // when it leaves.
                ScreenManager.AddScreen(new BackgroundScreen(), null);
                ScreenManager.AddScreen(new PushStartScreen(), null);
                ScreenManager.RemoveScreen(this);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            ScreenManager.GraphicsDevice.Clear(Color.Black);
            // Scale rises from 0.8 and reaches 1 at 1.2 seconds, since 0.8 + 1.2 / 6 = 1.
            float scaleTime = 0.8f + (time / 6.0f);
            if (scaleTime > 1)
                scaleTime = 1;
            // Alpha stays below zero until 0.5 seconds and reaches 1 at 2.5 seconds; at 1.5
            // seconds, for example, it is 0.5.
            float alphaTime = ((time - 0.5f) / 2f);
            if (alphaTime > 1)
                alphaTime = 1;

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            spriteBatch.Draw(splashScreen,  new Vector2(viewport.Width / 2f, viewport.Height / 2f), splashScreen.Bounds, new Color(1f, 1f, 1f, alphaTime), 0, new Vector2(splashScreen.Width/2f, splashScreen.Height/2f), scaleTime, SpriteEffects.None, 0f);
            spriteBatch.End();

        }
    }
}
