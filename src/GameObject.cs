/*
 * Holds one board piece and maps its grid cell to screen pixels at 64 px per cell, shifted 64 px
 * right. CheckTouch hit-tests a point against the cell centre. Update eases a highlight alpha
 * toward shown or hidden according to isPossible, and Draw paints that highlight under whichever
 * of the two animated sprites isDouble selects. ToString gives the cell as "x,y".
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using AnimatedSprite;
#endregion

namespace Merger
{
    class GameObject
    {
        AnimatedTexture sprite, sprite2;
        Texture2D possibleMerger;

        public Vector2 boardPosition;
        public bool isDouble, isInvisible, isPossible;
        float possibleAlpha = 0;

        public GameObject(AnimatedTexture sprite, AnimatedTexture sprite2, Texture2D possibleMerger, Vector2 boardPosition)
        {
            this.sprite = sprite;
            this.sprite2 = sprite2;
            this.possibleMerger = possibleMerger;
            this.boardPosition = boardPosition;

            isDouble = false;
            isInvisible = false;
            isPossible = false;
        }

        public bool CheckTouch(Vector2 touchPosition)
        {
            // The cell centre for (2,1) is (128,64)+(32,32)+(64,0) = (224,96). The 48 px radius is
            // wider than half a cell, so one touch can hit neighbouring pieces too.
            if (Vector2.Distance(touchPosition, boardPosition * 64 + new Vector2(32, 32) + new Vector2(64, 0)) <= 48)
            {
                return true;
            }
            else
                return false;
        }

        public void Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (isPossible)
            {
                // The step depends on frame time: at 60 fps about a sixth of the remaining gap
                // closes each frame, and hiding uses twice that rate.
                possibleAlpha = MathHelper.Lerp(possibleAlpha, 1f, elapsedTime * 10);
            }
            else
            {
                possibleAlpha = MathHelper.Lerp(possibleAlpha, 0f, elapsedTime * 20);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (!isInvisible)
            {
                // The highlight is drawn first, offset (48,-16), so the sprite covers it;
                // isInvisible suppresses both.
                spriteBatch.Draw(possibleMerger, boardPosition * 64 + new Vector2(48, -16), new Color(1f, 1f, 1f, possibleAlpha));
                if (isDouble)
                    sprite2.DrawFrame(spriteBatch, boardPosition * 64 + new Vector2(64, 0), Color.White);
                else
                    sprite.DrawFrame(spriteBatch, boardPosition * 64 + new Vector2(64, 0), Color.White);
            }
        }

        public override String ToString()
        {
            // The casts truncate any fractional board coordinate.
            return String.Format("{0},{1}", (int)boardPosition.X, (int)boardPosition.Y);
        }
    }
}
