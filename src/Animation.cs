using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Miner
{
    public class Animation
    {
        /// <summary>
        /// The spritesheet of frames.
        /// </summary>
        private Texture2D texture;
        /// <summary>
        /// Time between animated frames.
        /// </summary>
        private float frameTime;
        /// <summary>
        /// Is the animation looping
        /// </summary>
        private bool loop;
        /// <summary>
        /// The width of a frame.
        /// </summary>
        private int frameWidth;

        /// <summary>
        /// The number of frames in the animation.
        /// </summary>
        public int getFrameCount()
        {
                // Frames sit side by side in one row, so the count is sheet width over frame
                // width, truncated: 256 pixels with 60-pixel frames gives 4. A frameWidth of zero
                // throws.
                return texture.Width / frameWidth;
        }

        /// <summary>
        /// With a single row of frames, each frame is as tall as the whole texture.
        /// </summary>
        public int getFrameHeight()
        {
            return texture.Height;
        }

        public int getFrameWidth() {
            return frameWidth;
        }

        public void setFrameWidth(int frameWidth) {
            this.frameWidth = frameWidth;
        }

        public bool getLooping() {
            return loop;
        }

        public float getFrameTime() {
            return frameTime;
        }

        public Texture2D getTexture() {
            return texture;
        }

        public Animation(Texture2D texture, float frameTime, bool loop, int frameWidth)
        {
            this.texture = texture;
            this.frameTime = frameTime;
            this.loop = loop;
            this.frameWidth = frameWidth;
        }
    }
}
