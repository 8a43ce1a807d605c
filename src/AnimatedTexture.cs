using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AnimatedSprite
{
    /// <summary>
    /// A looping animation whose frames stand side by side in one texture.
    /// </summary>
    public class AnimatedTexture
    {
        Texture2D texture;
        int frameCount;
        int frame;
        float timePerFrame;
        float totalElapsed;

        Vector2 origin;
        float rotation, scale, depth;

        public AnimatedTexture(Vector2 origin, float rotation, float scale, float depth)
        {
            this.origin = origin;
            this.rotation = rotation;
            this.scale = scale;
            this.depth = depth;
        }

        public void Load(ContentManager content, string asset, int frameCount, int framesPerSec)
        {
            this.frameCount = frameCount;
            texture = content.Load<Texture2D>(asset);
            timePerFrame = 1f / framesPerSec;
            frame = 0;
            totalElapsed = 0;
        }

        /// <summary>
        /// Moves on by as many frames as the elapsed time holds, back to the first after the last.
        /// </summary>
        public void UpdateFrame(float elapsed)
        {
            totalElapsed += elapsed;
            while (totalElapsed > timePerFrame)
            {
                frame = (frame + 1) % frameCount;
                totalElapsed -= timePerFrame;
            }
        }

        public void DrawFrame(SpriteBatch batch, Vector2 screenPos, Color color)
        {
            int frameWidth = texture.Width / frameCount;
            Rectangle sourceRect = new Rectangle(frameWidth * frame, 0, frameWidth, texture.Height);
            batch.Draw(texture, screenPos, sourceRect, color, rotation, origin, scale, SpriteEffects.None, depth);
        }
    }
}
