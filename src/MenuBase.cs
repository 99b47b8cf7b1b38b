/*
 * Tracks one menu screen's game state, the state it was entered from, and a transition value that
 * moves between 0 and 1. Subclasses override update and draw, calling this update to advance the
 * transition. Until setTransitionOut is called, update raises transition toward 1, and after it
 * lowers it toward 0. The caller can then poll isTransitionOver to learn when the fade-out has
 * finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace Miner
{
    public class MenuBase
    {
        /// <summary>
        /// Shared by every menu; dividing deltaTime by it makes a full 0 to 1 sweep take
        /// transitionTime worth of summed deltaTime.
        /// </summary>
        public static float transitionTime = 0.2f;   // Reletivity slow :)

        protected float menuChange;   // used for remote and D-pad controls
        protected Minor game;
        protected int menuChoice;     // misc integer for anything

        protected float transition;      // 0 - not active, 1 - fully active
        protected bool transitionIn;     // true - transitioning in, false - transitioning out
        protected GameState previousState;

        private GameState state;

        // --------- init stuff ---------
        public MenuBase(Minor game, GameState state, GameState previousState)
        {
            this.game = game;
            this.state = state;
            this.previousState = previousState;

            menuChoice = 0;
            menuChange = 0;
            transition = 0;
            transitionIn = true;
        }

        public GameState getPreviousState()
        {
            return previousState;
        }

        public GameState getState()
        {
            return state;
        }

        /// <summary>
        /// A menu that is still fading in never reports over, even at transition 0 on its first
        /// frame; only a finished fade-out does.
        /// </summary>
        public bool isTransitionOver()
        {
            if (transition <= 0 && transitionIn == false)
            {
                return true;
            }
            return false;
        }

        public void setTransitionOut()
        {
            transitionIn = false;
        }


        public virtual void update(float deltaTime)
        {
            if (transitionIn == true)  // transition in
            {
                if (transition < 1)
                {
                    // With transitionTime 0.2 and deltaTime 0.05, each call adds 0.25, so
                    // transition reaches 1 after four calls.
                    transition += deltaTime / transitionTime;

                    // Clamping keeps transition inside 0 to 1, so subclasses can use it directly
                    // as a fade fraction.
                    if (transition > 1)
                    {
                        transition = 1;
                    }
                }
            }
            else // transitionOut
            {
                if (transition > 0)
                {
                    transition -= deltaTime / transitionTime;
                    if (transition < 0)
                    {
                        transition = 0;
                    }
                }
            }
        }


        public virtual void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
        }
    }
}
