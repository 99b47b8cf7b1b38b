using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Miner
{
    /// <summary>
    /// This class is used to draw an animated sprite.
    /// </summary>
    public class Sprite
    {
        //The current animation being played by the sprite
        private Animation anim;

        //The speed of playback
        private float speed;

        //The amount of time that has passed on the current frame
        private float elapsedTime;

        //The current frame being displayed
        private int currentFrame;

        //True when the sprites animation has completed playback
        private bool animOver;

        /// <summary>
        /// The relative size of all sprites
        /// </summary>
        public static float scale = 1.0f;

        //The colour in which to draw the sprite
        private Color colour;

        /// <summary>
        /// Constructor
        /// </summary>
        public Sprite()
        {
            // Defaults are untinted at normal speed.
            colour = Color.White;
            speed = 1.0f;

            // Every new sprite resets the static scale, shared by all sprites, to the game scale.
            scale = Minor.gameScale;
        }

        /// <summary>
        /// Sets the colour the sprite will be drawn in.
        /// </summary>
        /// <param name="colour">colour to draw with</param>
        public void setColour(Color colour)
        {
            this.colour = colour;
        }

        /// <summary>
        /// Returns whether the current sprite animation has completed playback.
        /// Always returns false for looping animations
        /// </summary>
        public bool isAnimOver()
        {
            return animOver;
        }

        /// <summary>
        /// Returns the current animation playback speed
        /// </summary>
        public float getSpeed()
        {
            return speed;
        }

        /// <summary>
        /// Returns the current colour the sprite is drawn with
        /// </summary>
        public Color getColour()
        {
            return colour;
        }

        /// <summary>
        /// Changes the playback speed of the sprites animation
        /// Negative speeds are converted to positive.
        /// </summary>
        /// <param name="speed">speed; 1.0f for normal; 0.5 for half; etc.</param>
        public void setSpeed(float speed)
        {
            // Negative speeds are flipped rather than rejected, so playback never runs backwards.
            if (speed < 0)
                speed = -speed;

            this.speed = speed;
        }

        /// <summary>
        /// Returns whether the given animation is currently playing.
        /// </summary>
        /// <param name="anim">animation to test for</param>
        public bool isAnimPlaying(Animation anim)
        {
            if (anim == this.anim)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Plays the specified animation
        /// </summary>
        /// <param name="anim">the animation to play</param>
        public void play(Animation anim)
        {
            // Playing the current animation again keeps its frame and timing. Only a different
            // animation restarts from frame 0.
            if (anim != this.anim)
            {
                this.anim = anim;
                elapsedTime = 0;
                currentFrame = 0;
                animOver = false;
            }
        }

        /// <summary>
        /// Draws the sprite
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch object, should already have had Begin() called</param>
        /// <param name="position">Position on the screen to draw at</param>
        /// <param name="spriteEffects">Sprite effects to apply when drawing</param>
        public void draw(SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects)
        {
            // Frames come from one horizontal strip, and frame n starts at n times the frame
            // width. Frame 3 of a 32-pixel strip starts at x 96. Drawing uses the static scale,
            // not a per-sprite one.
            Vector2 origen = new Vector2(0, 0);

            if (anim == null)
            {
                throw new System.NotSupportedException("Animation not given.");
            }
            //The current frame to display will be the texture at index [frame number]
            Rectangle frameRect = new Rectangle(currentFrame * anim.getFrameWidth(),0,anim.getFrameWidth(),anim.getFrameHeight());

            //Draw the sprite
            spriteBatch.Draw(anim.getTexture(), position, frameRect, colour,0.0f, origen, scale, spriteEffects, 0.0f);
        }

        /// <summary>
        /// Update the sprite. Call this function once per frame.
        /// </summary>
        /// <param name="deltaMS">Amount of time passed since the last frame</param>
        public void update(float deltaMS)
        {
            //If no texture is given then the animation cannot be played.
            if (anim == null)
            {
                throw new System.NotSupportedException("Animation not given.");
            }

            // A zero or negative delta is ignored, so elapsed time never decreases.
            if(deltaMS <= 0)
            {
                return;
            }
            //adjust the amount of time that has elapsed to account for playback speed
            deltaMS *= speed;

            //increase the amount of time that has elapsed on the current frame
            elapsedTime += deltaMS;

            //If the time that has elapsed is greater than the amount of time that frame should be displayed...
            if (elapsedTime >= anim.getFrameTime())
            {
                //How many frames are we skipping?
                int framesToSkip = (int)(elapsedTime / anim.getFrameTime());

                //Subtract the time that has passed
                elapsedTime -= framesToSkip * anim.getFrameTime();

                //Advance to the new frame
                int newFrame = currentFrame + framesToSkip;

                // Long deltas skip whole frames: a frame time of 0.1 with 0.35 elapsed advances 3
                // frames and keeps 0.05. animOver is cleared on every advance, so it stays true
                // only while a non-looping animation sits clamped on its last frame.
                animOver = false;

                //If looping is off and we have gone past the last frame, then
                //go to the last frame and set the animOver flag to true
                if (!anim.getLooping())
                {
                    // After this clamp the modulo below leaves the frame unchanged. For looping
                    // animations the modulo wraps, so 4 frames with frame 2 plus 3 skipped gives
                    // frame 1.
                    if (newFrame >= anim.getFrameCount())
                    {
                        newFrame = anim.getFrameCount() - 1;
                        animOver = true;
                    }
                }

                //wrap to the start if passing the end.
                currentFrame = newFrame % anim.getFrameCount();
            }
        }
    }
}
