/*
 * Shows the player's medals as a five-column grid and lets one gamepad move a selector over them,
 * showing the name and description of the medal under it. The constructor lays out each loaded
 * medal in grid units. HandleInput turns thumbstick flicks into single steps for MoveCursor, and
 * Draw scales grid units to 128-pixel cells. The cursor value (2,2) stands for the Back item,
 * which is reached by moving down from row 1. Pressing A on Back, or B anywhere, exits the screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Merger
{
    class MedalsMenuScreen : MenuScreen
    {
        /// <summary>
        /// Pairs a medal's data with its grid cell, where X is the column and Y is the row.
        /// </summary>
        struct MedalObject
        {
            public MedalData medalData;
            public Vector2 position;
        }


        List<MedalData> medalList;
        List<MedalObject> medalObjectList;
        ContentManager content;
        
        Texture2D selectedTex, selector, award, empty;

        /// <summary>
        /// Grid coordinates of the selection; the value (2,2) means Back rather than a medal.
        /// </summary>
        Vector2 cursor;
        /// <summary>
        /// True once the stick has returned near the center, so each push moves the cursor by only
        /// one cell.
        /// </summary>
        bool leftThumbZero;
        string description = "";
        string name = "";
        public MedalsMenuScreen()
            : base("Medals")
        {
            medalObjectList = new List<MedalObject>();

            Vector2 placement = new Vector2(0,0);
            cursor = new Vector2(0, 0);

            medalList = Game1.DoLoadMedalData();

            foreach (MedalData mData in medalList)
            {
                MedalObject m = new MedalObject();
                m.medalData = mData;
                m.position = placement;
                medalObjectList.Add(m);
                // Fills rows from left to right; for example, the sixth medal lands at (0,1) after
                // X wraps at 5.
                placement.X += 1;

                if (placement.X >= 5)
                {
                    placement.X = 0;
                    placement.Y += 1;
                }
            }

            // Starts with the first medal's text shown, which needs at least one medal; an empty
            // list throws here.
            name = medalObjectList[0].medalData.mMedalName;
            description = medalObjectList[0].medalData.mMedalDescription;


        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            base.LoadContent();
            selectedTex = content.Load<Texture2D>("Images/MenuSelector");
            selector = content.Load<Texture2D>("Images/square-selector");
            award = content.Load<Texture2D>("Images/award");
            empty = content.Load<Texture2D>("Images/award-black");
            
        }

        
        

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            int playerIndex = (int)ControllingPlayer.Value;
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];
            var lThumb = new Vector2();
            lThumb.X = gamePadState.ThumbSticks.Left.X;
            // Y is negated so that pushing the stick up gives a negative value, matching grid rows
            // that grow downward.
            lThumb.Y = -gamePadState.ThumbSticks.Left.Y;
            float lThumbDistance = Vector2.Distance(Vector2.Zero, new Vector2(lThumb.X, lThumb.Y));
            





            // A move fires when the stick goes past 0.8 from the center, and no further move fires
            // until it falls below 0.2. For example, holding the stick at 0.9 steps only once.
            if (leftThumbZero && lThumbDistance > 0.8f)
            {
                leftThumbZero = false;
                // The larger axis wins, so a diagonal push moves along one axis only.
                if (Math.Abs(lThumb.X) > Math.Abs(lThumb.Y))
                {
                    if (lThumb.X > 0)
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
                    if (lThumb.Y > 0)
                    {
                        MoveCursor(new Vector2(0, 1));
                    }
                    else
                    {
                        MoveCursor(new Vector2(0, -1));
                    }
                }
            }
            else if (!leftThumbZero && lThumbDistance < 0.2f)
            {
                leftThumbZero = true;
            }

            // Compares with the previous state so that a held button acts only on the frame it is
            // pressed.
            if (gamePadState.IsButtonDown(Buttons.B) && !input.LastGamePadStates[playerIndex].IsButtonDown(Buttons.B))
            {
                Game1.playSound(0);
                ExitScreen();
            }

            if (gamePadState.IsButtonDown(Buttons.A) && !input.LastGamePadStates[playerIndex].IsButtonDown(Buttons.A))
            {
                if (cursor == new Vector2(2, 2))
                {
                    Game1.playSound(0);
                    ExitScreen();
                }
            }

        }

        public void MoveCursor(Vector2 move)
        {
            // The sound plays on every call, even when no cell lies in that direction and the
            // cursor stays put.
            Game1.playSound(2);
            // Moving down from row 1 jumps to Back and clears the shown text.
            if (move == new Vector2(0, 1) && cursor.Y == 1)
            {
                name = "";
                description = "";
                cursor = new Vector2(2, 2);
            }
            else
            {
                // The cursor moves only if some medal occupies the target cell, so grid edges and
                // gaps block movement.
                foreach (MedalObject mObject in medalObjectList)
                {
                    if (mObject.position == cursor + move)
                    {
                        name = mObject.medalData.mMedalName;
                        description = mObject.medalData.mMedalDescription;
                        cursor += move;
                        return;
                    }
                }
            }
        }

        private void SetMenuEntryText()
        {
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;


            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);


            // Squaring the transition position eases the slide. The grid slides in from the left
            // while transitioning on and out to the right otherwise, by up to half the viewport
            // width.
            float offsetTransformation = (float)Math.Pow(TransitionPosition, 2);

            Vector2 position = new Vector2(320, 128);
            if (ScreenState == Merger.ScreenState.TransitionOn)
                position.X -= offsetTransformation * (ScreenManager.GraphicsDevice.Viewport.Width / 2);
            else
                position.X += offsetTransformation * (ScreenManager.GraphicsDevice.Viewport.Width / 2);

            Color color = new Color(1, 1, 1, TransitionAlpha);




            foreach (MedalObject m in medalObjectList)
            {
                // Each sprite is centered in its 128-pixel cell; for example, column 1 gives 128 +
                // 320 + 64 = 512 as the center X, before half the texture width is subtracted.
                if (m.medalData.mOwn)
                    spriteBatch.Draw(award, m.position * 128 +
                          position - new Vector2(award.Width, award.Height) / 2 + new Vector2(64, 64), color);
                else
                    spriteBatch.Draw(empty, m.position * 128 +
                          position - new Vector2(empty.Width, empty.Height) / 2 + new Vector2(64, 64), color);

            }

            if (cursor != new Vector2(2, 2))
                spriteBatch.Draw(selector, cursor * 128 +
                          position - new Vector2(selector.Width, selector.Height) / 2 + new Vector2(64, 64), color);
            else
            {
                // The Back highlight is drawn centered inside the Back cell, and the Back text
                // turns black over it.
                spriteBatch.Draw(selectedTex, new Vector2(2, 2) * 128 + position + new Vector2(64, 16), selectedTex.Bounds, color, 0, new Vector2(selectedTex.Width / 2f, selectedTex.Height / 2f), 1, SpriteEffects.None, 0f);
            }

            spriteBatch.DrawString(font, "Back", new Vector2(2, 2) * 128 + position + new Vector2(40, 0), cursor == new Vector2(2, 2) ? new Color(0, 0, 0, TransitionAlpha) : color);
            // Subtracting (320,128) leaves only the transition offset, so the name and description
            // sit at fixed screen spots that slide with the grid.
            spriteBatch.DrawString(font, name, new Vector2(120, 440) + position - new Vector2(320, 128), color);
            spriteBatch.DrawString(font, description, new Vector2(120, 480) + position - new Vector2(320, 128), color);


            spriteBatch.End();
        }
    }
}
