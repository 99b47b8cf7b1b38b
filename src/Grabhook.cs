/*
 * Runs a player's grab hook as a small state machine: launch starts it going up, update advances
 * it each frame through pulling the owner up, hanging from the roof and reeling back down, and
 * stop returns it to idle. The hook's place is worked out again from the owner's position and the
 * current chain length, so the hook and chain follow the player. While the chain moves, a looping
 * sound plays; at most one instance is kept, and the pause and resume calls act on it. saveData
 * and loadData write and read the hook's fields in the same order, after the base object data.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Miner
{
    /// <summary>
    /// The grab hook shoots a chain directly up from the player until the roof is hit,
    /// then drags the player up to the roof, where the player hangs until moving away.
    /// The position is the hook at the end of the chain.
    /// </summary>
    public class Grabhook : Obj
    {
        /// <summary>
        /// Chain speeds in pixels per second, multiplied by the game scale.
        /// </summary>
        static float shootSpeed = 900 * Minor.gameScale;
        static float pullSpeed = 300 * Minor.gameScale;

        static Texture2D chainTexture;
        static Texture2D hookTexture;

        Player owner;
        public World world;

        GrabHookState state;
        float length;
        /// <summary>
        /// Reach in pixels, set by setMaxLength; until that call it is zero, so a launched hook
        /// turns back on its first update unless it touches the roof at once.
        /// </summary>
        int maxLength;
        /// <summary>
        /// Owner's Y from the previous pulling frame, and the Y the owner is held at while
        /// attached.
        /// </summary>
        float lastOwnerY;

        SoundEffectInstance moveSoundInstance;

        public Grabhook(Player owner, World world)
        {
            this.owner = owner;
            this.world = world;
            state = GrabHookState.notInUse;
            length = 0;
            maxLength = 0;
            // The hook is a square half a tile wide.
            size.X = World.tileSize / 2;
            size.Y = World.tileSize / 2;
        }

        public static void LoadContent(ContentManager Content)
        {
            chainTexture = Content.Load<Texture2D>("items/rope");
            hookTexture = Content.Load<Texture2D>("items/grabhook_Grey");
        }

        public void saveData(ref System.IO.FileStream fs)
        {
            saveObjData(ref fs);
            System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(fs);

            binWriter.Write((int)state);
            // length and lastOwnerY are written as doubles, and loadData must read them back as
            // doubles in this same order.
            binWriter.Write((double)length);
            binWriter.Write(maxLength);
            binWriter.Write((double)lastOwnerY);
        }

        public void loadData(ref System.IO.FileStream fs)
        {
            loadObjData(ref fs);
            System.IO.BinaryReader binReader = new System.IO.BinaryReader(fs);

            state = (GrabHookState)binReader.ReadInt32();
            length = (float)binReader.ReadDouble();
            maxLength = binReader.ReadInt32();
            lastOwnerY = (float)binReader.ReadDouble();
        }

        public bool isInUse()
        {
            return state != GrabHookState.notInUse;
        }

        /// <summary>
        /// Sets the reach of the chain in tiles (metres)
        /// </summary>
        public void setMaxLength(int tiles)
        {
            maxLength = tiles * World.tileSize;
        }

        public void launch()
        {
            // A second launch while the hook is out is ignored.
            if (state != GrabHookState.notInUse)
                return;

            state = GrabHookState.goingUp;
            length = 0;
            placeHook();
            playMoveSound();
        }

        public void stop()
        {
            state = GrabHookState.notInUse;
            length = 0;
            stopMoveSound();
        }

        public override void update(float deltaTime)
        {
            if (state == GrabHookState.goingUp)
            {
                // The chain grows by shootSpeed times deltaTime; once it reaches maxLength it is
                // clamped there and turns to fallingDown, which the else-if further down shrinks
                // again in this same frame.
                length += shootSpeed * deltaTime;
                if (length >= maxLength)
                {
                    length = maxLength;
                    state = GrabHookState.fallingDown;
                }
                placeHook();
                // Tests a single pixel at the hook's horizontal centre on its top edge, so even a
                // hook at full reach can still catch the roof and switch to pulling.
                if (world != null && world.mapSolidCollision((int)(position.X + size.X / 2), (int)position.Y, 1, 1))
                {
                    // the hook has hit the roof, start dragging the player up
                    state = GrabHookState.pullingUp;
                    // One pixel below the owner, so the pulling branch, which runs in this same
                    // frame, always starts its first pull: an owner at Y 500 gives 501, and 500 <
                    // 501 passes.
                    lastOwnerY = owner.position.Y + 1;
                }
            }

            if (state == GrabHookState.pullingUp)
            {
                // The owner is still rising, so the pull continues; if a frame leaves the owner no
                // higher than the last one (say 480 again after 480), the owner is blocked and the
                // hook attaches.
                if (owner.position.Y < lastOwnerY)
                {
                    lastOwnerY = owner.position.Y;
                    owner.velocity.X = 0;
                    owner.velocity.Y = -pullSpeed;
                }
                else
                {
                    // the player can't go any higher, hang from the roof
                    owner.velocity.Y = 0;
                    state = GrabHookState.attached;
                    stopMoveSound();
                }
                position.X = owner.position.X + owner.size.X / 2 - size.X / 2;
                // The hook's Y is not placed again while pulling, so it stays at the roof while
                // the chain shortens to the gap between the hook and the player.
                length = owner.position.Y - position.Y;
            }
            else if (state == GrabHookState.attached)
            {
                // Down, Left or Right releases the hook, which then reels back down; until then
                // the owner is pinned at lastOwnerY with no velocity.
                if (owner.controls[(int)Controls.Down] || owner.controls[(int)Controls.Left] || owner.controls[(int)Controls.Right])
                {
                    state = GrabHookState.fallingDown;
                    playMoveSound();
                }
                else
                {
                    owner.position.Y = lastOwnerY;
                    owner.velocity.X = 0;
                    owner.velocity.Y = 0;
                }
            }
            else if (state == GrabHookState.fallingDown)
            {
                length -= shootSpeed * deltaTime;
                // stop sets length to 0, and placeHook then puts the hook at the owner's top edge
                // for the last frame.
                if (length <= 0)
                    stop();
                placeHook();
            }
        }

        /// <summary>
        /// Puts the hook at the end of the chain, above the players head
        /// </summary>
        void placeHook()
        {
            position.X = owner.position.X + owner.size.X / 2 - size.X / 2;
            position.Y = owner.position.Y - length;
        }

        void playMoveSound()
        {
            // Any earlier instance is stopped first, so only one looping sound plays.
            stopMoveSound();
            try
            {
                // Volume 0.8, no pitch change, centre pan, looping. If Play throws, the exception
                // is swallowed and moveSoundInstance stays null, so the stop, pause and resume
                // calls skip it.
                moveSoundInstance = Minor.grabHookMoveSound.Play(0.8f, 0, 0, true);
            }
            catch
            {
            }
        }

        void stopMoveSound()
        {
            if (moveSoundInstance != null)
            {
                moveSoundInstance.Stop();
                moveSoundInstance = null;
            }
        }

        public void pauseSounds()
        {
            if (moveSoundInstance != null && moveSoundInstance.State == SoundState.Playing)
                moveSoundInstance.Pause();
        }

        public void resumeSounds()
        {
            if (moveSoundInstance != null && moveSoundInstance.State == SoundState.Paused)
                moveSoundInstance.Resume();
        }

        public override void draw(SpriteBatch spriteBatch, Vector2 camera, Vector2 cameraSize)
        {
            if (state == GrabHookState.notInUse)
                return;

            // the chain, a tile at a time from the hook down to the player
            Rectangle source = new Rectangle(0, 0, chainTexture.Width, chainTexture.Height);
            Rectangle dest = new Rectangle();
            dest.Width = World.tileSize / 4;
            // The chain is a quarter tile wide, centred under the hook's centre, with whole-pixel
            // positions taken before the camera offset.
            dest.X = (int)(position.X + size.X / 2) - dest.Width / 2 - (int)camera.X;
            // Draws tile-high pieces from the hook's bottom down to the owner's top, and the last
            // piece is cut short: if the tile size were 32, with the hook bottom at 100 and the
            // owner at 170, the pieces start at 100, 132 and 164, with heights 32, 32 and 6.
            for (float y = position.Y + size.Y; y < owner.position.Y; y += World.tileSize)
            {
                dest.Y = (int)y - (int)camera.Y;
                dest.Height = (int)Math.Min(World.tileSize, owner.position.Y - y);
                spriteBatch.Draw(chainTexture, dest, source, Color.White, 0.0f, new Vector2(0, 0), SpriteEffects.None, 0.0f);
            }

            // The hook is drawn after the chain, so it covers the chain's top.
            dest = new Rectangle((int)position.X - (int)camera.X, (int)position.Y - (int)camera.Y, (int)size.X, (int)size.Y);
            spriteBatch.Draw(hookTexture, dest, Color.White);
        }
    }
}
