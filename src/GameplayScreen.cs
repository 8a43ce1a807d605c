#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace Merger
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Fields

        NetworkSession networkSession;

        ContentManager content;
        float pauseAlpha;

        Viewport defaultViewport;
        Matrix scaleMatrix;

        List<GameSceneObject> gameScenes;

        /// <summary>
        /// True while the pause menu covers this screen; the scenes hide their boards then.
        /// </summary>
        public bool IsStatePaused { get; private set; }

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            gameScenes = new List<GameSceneObject>();

            gameScenes.Add(new GameSceneObject(GameModes.HowToPlay));

            Game1.playMusic(1);
        }

        public GameplayScreen(int startLevel)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            gameScenes = new List<GameSceneObject>();

            // networkSession is never assigned in the constructor, so this always takes the
            // single-player branch.
            if (networkSession == null)
            {
                gameScenes.Add(new GameSceneObject(GameModes.Endless, startLevel));
            }
            else
            {
                for (int i = 0; i < networkSession.LocalGamers.Count; i++)
                    gameScenes.Add(new GameSceneObject(GameModes.Endless, startLevel));
            }

            Game1.playMusic(1);
        }

        public GameplayScreen(String difficultyLevel, String levelName)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            gameScenes = new List<GameSceneObject>();

            gameScenes.Add(new GameSceneObject(GameModes.Level, difficultyLevel, levelName));

            Game1.playMusic(1);
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Each scene is one player's view; the count picks both the split and the draw scale.
            int numberOfPlayers = gameScenes.Count();
            int playerIndex = 0;

            foreach (GameSceneObject gso in gameScenes)
            {
                // Each scene gets the full viewport; it carves out its own region from the player
                // index and count.
                defaultViewport = ScreenManager.GraphicsDevice.Viewport;

                gso.LoadContent(content, defaultViewport, playerIndex, numberOfPlayers);
                gso.init(this, ControllingPlayer);
                playerIndex++;
            }

            float xScale = 1;
            float yScale = 1;

            // Two players halve the width, three or more also halve the height, so every scene is
            // drawn at a quarter of the screen.
            if (numberOfPlayers >= 2)
            {
                xScale = 0.5f;
            }
            if (numberOfPlayers >= 3)
            {
                yScale = 0.5f;
            }

            scaleMatrix = Matrix.CreateScale(new Vector3(xScale, yScale, 1.0f));

            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false keeps this screen from transitioning off when the pause menu covers
            // it; the dimming below handles the cover instead.
            base.Update(gameTime, otherScreenHasFocus, false);
            IsStatePaused = coveredByOtherScreen;

            // Gradually fade in or out depending on whether we are covered by the pause screen.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            // Scenes only advance while this screen has focus, so pausing freezes the game.
            if (IsActive)
            {
                foreach (var item in gameScenes)
                {
                    item.Update(gameTime);
                }
            }
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            if (ControllingPlayer.HasValue)
            {
                HandlePlayerInput(input, ControllingPlayer.Value);
            }
            else if (networkSession != null)
            {
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    if (!HandlePlayerInput(input, gamer.SignedInGamer.PlayerIndex))
                        break;
                }
            }
        }

        private bool HandlePlayerInput(InputState input, PlayerIndex playerIndex)
        {
            // Input always goes to the first scene, whichever player index is passed.
            gameScenes[0].HandleInput(input);

            return true;
        }


        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Clear the whole screen before the scenes narrow the viewport to their own regions.
            ScreenManager.GraphicsDevice.Viewport = defaultViewport;
            ScreenManager.GraphicsDevice.Clear(new Color(94, 144, 205));
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            foreach (GameSceneObject gso in gameScenes)
            {
                ScreenManager.GraphicsDevice.Viewport = gso.viewport;
                
                gso.Draw(spriteBatch, scaleMatrix);
            }


            // If the game is transitioning between screens, it will go off screen.
            // If the game is covered by the pause screen, we dim it down to help
            // emphasize the box.


            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // The fade must cover the whole screen, so the full viewport is restored after the
                // per-scene viewports.
                ScreenManager.GraphicsDevice.Viewport = defaultViewport;
                // Fade is the larger of the transition darkness and the pause dim: pauseAlpha 1
                // gives full alpha, 0 gives transition only.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }


        #endregion
    }
}
