/*
 * Draws one title letter centred on its position with a scale that pulses on each axis on its own,
 * at a random speed and starting direction. The scale moves inside Draw, so the pulse advances
 * once per drawn frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Merger
{
    /// <summary>
    /// Simple TitleLetter
    /// </summary>
    class TitleLetter
    {
        /// <summary>
        /// One shared generator, so letters built in quick succession do not get identical
        /// sequences.
        /// </summary>
        private static Random random = new Random();
        Texture2D sprite;
        public Vector2 position;
        private float layer;
        Vector2 scale;
        bool growingX;
        bool growingY;
        float speedX;
        float speedY;

        /// <summary>
        /// Constructor for a TitleLetter
        /// </summary>
        public TitleLetter(Texture2D sprite, Vector2 position, float layer)
        {
            this.sprite = sprite;
            this.position = position;
            this.layer = layer;
            // Each axis of the draw scale starts at 1.0 and swings between about 0.95 and 1.05.
            scale = new Vector2(1.0f, 1.0f);
            growingX = random.Next(2) == 0;
            growingY = random.Next(2) == 0;
            // Speed is 0.07 to 0.09 scale units per second; at 0.08 a 16 ms frame adds 0.00128,
            // and crossing from 0.95 to 1.05 takes about 1.25 seconds.
            speedX = (float)random.NextDouble() * 0.02f + 0.07f;
            speedY = (float)random.NextDouble() * 0.02f + 0.07f;
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime, Color color)
        {
            if (growingX)
                scale.X += ((float)gameTime.ElapsedGameTime.Milliseconds / 1000) * speedX;
            else
                scale.X -= ((float)gameTime.ElapsedGameTime.Milliseconds / 1000) * speedX;
            if (growingY)
                scale.Y += ((float)gameTime.ElapsedGameTime.Milliseconds / 1000) * speedY;
            else
                scale.Y -= ((float)gameTime.ElapsedGameTime.Milliseconds / 1000) * speedY;

            // Direction flips only after a bound is reached, so the scale can slightly overshoot
            // 1.05 or 0.95 by one frame's step.
            if (growingX && scale.X >= 1.05f)
                growingX = false;
            else if (!growingX && scale.X <= 0.95f)
                growingX = true;
            if (growingY && scale.Y >= 1.05f)
                growingY = false;
            else if (!growingY && scale.Y <= 0.95f)
                growingY = true;

            // The origin is the texture centre, so scaling keeps the letter centred on position.
            spriteBatch.Draw(sprite, position, sprite.Bounds, color, 0, new Vector2(sprite.Width / 2f, sprite.Height / 2f), scale, SpriteEffects.None, layer);
        }
    }
}
