/*
 * Shows the levels of one difficulty as a grid of platforms, ten per row, and lets a gamepad
 * player move a cursor over them to start a level or go back. LoadContent filters the loaded level
 * data by difficulty and gives each level a grid cell. HandleInput turns thumbstick flicks into
 * single-cell MoveCursor steps and reacts to A and Back presses. Update rebuilds the grid once
 * trial mode ends, and Draw renders platforms, cleared-level animations, the cursor and a trial
 * popup. All of these share the cursor and level list, and the cursor value (4, 2) stands for the
 * Back entry.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
#endregion

namespace Merger
{
    /// <summary>
    /// The level menu allows to select a level for play.
    /// </summary>
    class LevelMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Every level record returned by Game1, across all difficulties; kept so the grid can be
        /// rebuilt in Update.
        /// </summary>
        List<LevelData> levelList;
        /// <summary>
        /// Grid entries for the chosen difficulty only, in the order they appear in levelList.
        /// </summary>
        List<LevelObject> levelObjectList;
        string difficultyLevel;

        ContentManager content;

        Texture2D selectedTex;
        Texture2D plattform;
        Texture2D infoFrame;
        Texture2D selector;

        AnimatedSprite.AnimatedTexture blob;
        /// <summary>
        /// Set when the screen loads during trial mode, so Update can tell that the trial has since
        /// ended and rebuild the grid once.
        /// </summary>
        bool isLocked = false;

        /// <summary>
        /// Grid cell coordinates, not pixels; Draw scales them by 96 to place the selector.
        /// </summary>
        Vector2 cursor;
        /// <summary>
        /// True once the stick has returned near its centre; a new cursor step needs this, so
        /// holding the stick over moves only one cell.
        /// </summary>
        bool leftThumbZero;

        /// <summary>
        /// Recomputed on every HandleInput call from trial mode and the cursor row.
        /// </summary>
        bool showPurchaseInfo = false;
        #endregion
        #region Initialization
        /// <summary>
        /// Constructor stores the difficulty level to show.
        /// </summary>
        public LevelMenuScreen(string difficultyLevel) : base(difficultyLevel + " Level Selector")
        {
            // Used both to filter levelList and to name the level passed to GameplayScreen.
            this.difficultyLevel = difficultyLevel;
        }
        #region LoadContent
        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            // The ContentManager is created only once, so a repeated LoadContent reuses it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            base.LoadContent();
            // Remember that this load happened in trial mode; see the matching check in Update.
            if(Guide.IsTrialMode)
                isLocked = true;
            // The list is kept in full; filtering by difficulty happens in the loop below.
            levelList = Game1.DoLoadLevelData();
           
            levelObjectList = new List<LevelObject>();
            // Grid position of the next level; it advances along X and wraps to a new row after
            // ten cells.
            Vector2 pos = new Vector2(0,0);
            cursor = new Vector2(0,0);
            foreach (LevelData data in levelList)
            {
                // Only records whose DifficultyName matches exactly, with case, are placed on the
                // grid.
                if (data.DifficultyName.Equals(difficultyLevel))
                {
                    LevelObject lo = new LevelObject();
                    lo.levelData = data;
                    lo.position = pos;
                    // In trial mode the first ten matching levels, which fill row 0, stay
                    // playable; the eleventh onward, from row 1, are locked.
                    if (Guide.IsTrialMode && levelObjectList.Count >=10)
                        lo.locked = true;
                    else
                        lo.locked = false;
                    levelObjectList.Add(lo);
                    // Row-major layout: for example, the 13th matching level ends up at (2, 1).
                    pos.X = pos.X+1;
                    if (pos.X >= 10)
                    {
                        pos.X = 0;
                        pos.Y = pos.Y + 1;
                    }
                }
            }

            selectedTex = content.Load<Texture2D>("Images/MenuSelector");
            plattform = content.Load<Texture2D>("Images/level-stand");
            infoFrame = content.Load<Texture2D>("Images/score-counter-popup");
            selector = content.Load<Texture2D>("Images/square-selector");

            // Blob schwappen lassen
            blob = new AnimatedSprite.AnimatedTexture(Vector2.Zero, 0, 0.7f, 1f);
            // Animated blob drawn on top of cleared levels; its frame advances in Update.
            blob.Load(content, "Images/AnimatingBlob2", 6, 10);
        }
        #endregion

        #endregion

        void SetMenuEntryText()
        {
        }

        #region Handle Input
        /// <summary>
        /// A value type, so entries read from levelObjectList are copies; a changed field only
        /// takes effect once the copy is stored back in the list.
        /// </summary>
        private struct LevelObject
        {
            public LevelData levelData;
            public Vector2 position;
            public bool locked;
        }

        /// <summary>
        /// Event handler for when a level menu entry is selected.
        /// </summary>
        void LevelEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex,
                                   new GameplayScreen(difficultyLevel,((MenuEntry)sender).Text));
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // The input state is required; a null argument stops with an exception before any
            // gamepad lookup.
            if (input == null)
                throw new ArgumentNullException("input");
            // Requires ControllingPlayer to be set, since its Value is read directly.
            int playerIndex = (int)ControllingPlayer.Value;
            GamePadState currentState = input.CurrentGamePadStates[playerIndex];
            
            Vector2 lT = new Vector2(0,0);
            //Left Thumbstick Input
            lT.X = currentState.ThumbSticks.Left.X;
            // Y is negated so that pushing the stick down gives a positive value, matching grid
            // rows that grow downward.
            lT.Y = -currentState.ThumbSticks.Left.Y;

            // Length of the stick vector, compared against two thresholds below.
            float distance = Vector2.Distance(Vector2.Zero, new Vector2(lT.X,lT.Y));

            // A step fires only past 0.8 and re-arms only under 0.2, so small wobbles between the
            // two neither move nor re-arm. For example, a stick at (0.9, -0.3) becomes (0.9, 0.3),
            // has length about 0.95, and X dominates, so the cursor steps right.
            if (leftThumbZero && distance > 0.8f)
            {
                leftThumbZero = false;
                // The stronger axis decides the single direction; diagonals never move on both
                // axes.
                if (Math.Abs(lT.X) > Math.Abs(lT.Y))
                {
                    if (lT.X > 0)
                    {
                        MoveCursor(new Vector2(1, 0));
                    }
                    else
                    {
                        MoveCursor(new Vector2(-1, 0));
                    }
                }
                else
                {
                    if (lT.Y > 0)
                    {
                        MoveCursor(new Vector2(0, 1));
                    }
                    else
                    {
                        MoveCursor(new Vector2(0, -1));
                    }
                }
            }
            else if (!leftThumbZero && distance < 0.2f)
            {
                leftThumbZero = true;
            }
            // Comparing with the last state reacts only to the moment the button goes down, not
            // while it is held.
            if (currentState.IsButtonDown(Buttons.Back) && !input.LastGamePadStates[playerIndex].IsButtonDown(Buttons.Back))
            {
                Game1.playSound(0);
                ExitScreen();
            }
            if (currentState.IsButtonDown(Buttons.A) && !input.LastGamePadStates[playerIndex].IsButtonDown(Buttons.A))
            {
                // The Back cell is checked before any level lookup, so A at (4, 2) always leaves
                // the screen.
                if (cursor == new Vector2(4,2))
                {
                    Game1.playSound(0);
                    ExitScreen();
                }
                else
                {
                    // Find the level under the cursor; if none matches, A does nothing.
                    foreach (LevelObject lo in levelObjectList)
                    {
                        if (lo.position == cursor)
                        {
                            if (!lo.locked)
                            {
                                Game1.playSound(3); 
                                // Starts the level by name through a loading screen, with the
                                // difficulty of this menu.
                                LoadingScreen.Load(ScreenManager, true, (PlayerIndex)playerIndex,
                                   new GameplayScreen(difficultyLevel, lo.levelData.LevelName));
                            }
                            else
                            {
                                // A locked level offers the Marketplace instead; any exception
                                // from the Guide or gamer calls is caught and ignored so the menu
                                // keeps running.
                                try
                                {
                                    // The Marketplace or message box is opened only when the Guide
                                    // is not already showing.
                                    if (!Guide.IsVisible)
                                    {
                                        SignedInGamer gamer = Gamer.SignedInGamers[(PlayerIndex)playerIndex];
                                        // The Marketplace opens only for a gamer signed in to Live
                                        // with purchase rights; otherwise a message box explains
                                        // why it cannot.
                                        if (gamer.IsSignedInToLive && gamer.Privileges.AllowPurchaseContent)
                                            Guide.ShowMarketplace((PlayerIndex)playerIndex);
                                        else
                                        {
                                            MessageBoxScreen2 messageBox = new MessageBoxScreen2("This Profile can not use the Marketplace");
                                            ScreenManager.AddScreen(messageBox, ControllingPlayer);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            // Only the first entry at the cursor cell is handled.
                            break;
                        }
                    }
                }
            }
            // In trial mode row 1 holds the locked levels, so the purchase popup shows whenever
            // the cursor is on that row.
            if (Guide.IsTrialMode && cursor.Y == 1)
            {
                showPurchaseInfo = true;
            }
            else
            {
                showPurchaseInfo = false;
            }
        }
        /// <summary>
        /// Moves the cursor by one cell, but only onto a cell that holds a level; otherwise the
        /// cursor stays put. The move sound plays either way.
        /// </summary>
        public void MoveCursor(Vector2 move)
        {
            Game1.playSound(2);
            // Pressing down from row 1 jumps to the Back entry at (4, 2) rather than looking for a
            // level below.
            if (move == new Vector2(0, 1) && cursor.Y == 1)
            {
                cursor = new Vector2(4, 2);
            }
            else
            {
                foreach (LevelObject lo in levelObjectList)
                {
                    // From Back, moving up reaches (4, 1) only if a level sits there.
                    if (lo.position == cursor + move)
                    {
                        cursor+= move;
                        return;
                    }
                }
            }
        }
        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Runs once after the trial ends: the grid is rebuilt with the same layout as
            // LoadContent, and since trial mode is now off, no entry is locked. The cursor is not
            // reset.
            if (!Guide.IsTrialMode && isLocked)
            {
                isLocked = false;
                levelObjectList = new List<LevelObject>();
                Vector2 pos = new Vector2(0, 0);
                foreach (LevelData data in levelList)
                {
                    if (data.DifficultyName.Equals(difficultyLevel))
                    {
                        LevelObject lo = new LevelObject();
                        lo.levelData = data;
                        lo.position = pos;
                        if (Guide.IsTrialMode && levelObjectList.Count >= 10)
                            lo.locked = true;
                        else
                            lo.locked = false;
                        levelObjectList.Add(lo);
                        pos.X = pos.X + 1;
                        if (pos.X >= 10)
                        {
                            pos.X = 0;
                            pos.Y = pos.Y + 1;
                        }
                    }
                }
            }
            if (!Guide.IsTrialMode)
            {
                for(int i = 0; i < levelObjectList.Count;i++)
                {
                    LevelObject lo = levelObjectList[i];
                    lo.locked = false;
                }
            }

            // Keeps the cleared-level animation running.
            blob.UpdateFrame(elapsed);
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            SpriteFont fontSmall = ScreenManager.FontSmall;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // The slide offset is the square of TransitionPosition; at 0 the grid sits at
            // levelPos, while at 0.5 it is shifted by a quarter of half the viewport width.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            Vector2 levelPos = new Vector2(144, 128);
            // The grid slides in from the left while transitioning on and leaves toward the right
            // while transitioning off.
            if (ScreenState == ScreenState.TransitionOn)
                levelPos.X -= transitionOffset * (ScreenManager.GraphicsDevice.Viewport.Width / 2);
            else
                levelPos.X += transitionOffset * (ScreenManager.GraphicsDevice.Viewport.Width / 2);

            // Both colours carry TransitionAlpha as straight alpha, matching the NonPremultiplied
            // blend state, so icons fade with the screen.
            Color iconHighlightColor = new Color(new Vector4(Color.White.ToVector3(), TransitionAlpha));
            Color iconNormalColor = new Color(new Vector4(Color.Gray.ToVector3(), TransitionAlpha));

            foreach (LevelObject lo in levelObjectList)
            {
                
                // Each platform is centred 96 pixels per cell from levelPos plus (64, 64); a level
                // at (2, 1) is centred at (400, 288). Locked levels are drawn grey.
                spriteBatch.Draw(plattform, lo.position * 96 + levelPos - new Vector2(plattform.Width, plattform.Height) / 2 + new Vector2(64, 64), (lo.locked ? iconNormalColor : iconHighlightColor));
                if (lo.levelData.cleared)
                {
                    // Cleared levels get the animated blob, offset by fixed amounts from the cell
                    // centre.
                    blob.DrawFrame(spriteBatch, lo.position * 96 + levelPos - new Vector2(26, 32) + new Vector2(64, 64),
                            iconHighlightColor);
                }
            }
            

            // The square selector marks a level cell; when the cursor is on Back, a highlight bar
            // is drawn behind the Back label instead.
            if (cursor != new Vector2(4, 2))
                spriteBatch.Draw(selector, cursor * 96 + levelPos - new Vector2(selector.Width, selector.Height) / 2 + new Vector2(64, 64), iconHighlightColor);
            else
                spriteBatch.Draw(selectedTex, new Vector2(3.35f, 2f) * 128 + levelPos + new Vector2(64, 16),
                    null, iconHighlightColor, 0,
                    new Vector2(selectedTex.Width / 2f, selectedTex.Height / 2f),
                    1.0f, SpriteEffects.None, 0);

            // The label sits at (3.35, 2) times 128 plus levelPos plus (40, 0), which is (612.8,
            // 384) at rest. It turns black when selected so it reads on the highlight drawn above.
            spriteBatch.DrawString(font, "Back", new Vector2(3.35f, 2f) * 128 + levelPos + new Vector2(40, 0), (cursor == new Vector2(4, 2)) ? new Color(0, 0, 0, TransitionAlpha) : iconHighlightColor);

            //Drawing popups

            if (showPurchaseInfo)
            {
                // The popup frame and its text are both centred horizontally on the viewport at a
                // height of 550.
                Vector2 purchasePosition = new Vector2((ScreenManager.GraphicsDevice.Viewport.Width/2),550);
                // Half the measured text size is used as the origin, so the text is centred on
                // purchasePosition like the frame.
                Vector2 textSize = fontSmall.MeasureString("This level is not available in trial.\n<Endless Mode and 30 more levels in full version>\n\nDo you want to go to the Marketplace?") /2;
                spriteBatch.Draw(infoFrame, purchasePosition, new Rectangle(infoFrame.Bounds.Left, infoFrame.Bounds.Top, infoFrame.Bounds.Width, infoFrame.Bounds.Height),
                                 iconHighlightColor, 0, new Vector2(infoFrame.Width / 2f, infoFrame.Height / 2f),
                                 1f, SpriteEffects.None, 0);
                spriteBatch.DrawString(fontSmall, "This level is not available in trial.\n<Endless Mode and 30 more levels in full version>\n\nDo you want to go to the Marketplace?", purchasePosition, iconHighlightColor, 0, textSize, 1f, SpriteEffects.None, 0);
            }

            // Ends the batch begun above, after the popup so it draws over the grid.
            spriteBatch.End();
        }
        #endregion
    }
}
