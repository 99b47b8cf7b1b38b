/*
 * Models a platform that rides a rope between two height limits. update moves it vertically by
 * speed tiles per second and clamps it between an eighth of a tile above the rope top and a
 * quarter tile above the rope end, and hitting either limit zeroes the speed. draw applies the
 * same clamp and then draws a half-tile-high sprite offset by the camera. saveData and loadData
 * put the direction flag and speed after the base object data, so the two must keep the same field
 * order. The sprite is static, so LoadContent has to run before any elevator is drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace Miner
{
    public class Elevator:Obj
    {
        /// <summary>
        /// One texture shared by every elevator; it is null until LoadContent has run.
        /// </summary>
        static Texture2D texture;
        /// <summary>
        /// Raw speed in tiles per second. Its sign sets the direction update moves in: positive
        /// moves toward the rope end, because Y grows downward.
        /// </summary>
        public float Speed
        {
            get { return speed; }
            set { speed = value; }
        }

        Rope rope;
        /// <summary>
        /// Read only by getSpeed and by save and load; update ignores it and follows the sign of
        /// speed.
        /// </summary>
        bool goingUp;
        float speed;

        public Elevator(Rope rope, float speed)
        {
            this.rope = rope;
            this.speed = speed;
            this.goingUp = false;
            // Centres the elevator horizontally on the rope, using the current size.X.
            this.position.X = rope.getTopX() - this.size.X / 2;
            // Starts half a tile below the rope end, so the first update clamps it back up. With a
            // tile size of 32 it starts at endY + 16 and is pulled to endY - 8.
            this.position.Y = rope.getEndY() + World.tileSize / 2;
        }

        public void saveData(ref FileStream fs)
        {
            saveObjData(ref fs);
            BinaryWriter writer = new BinaryWriter(fs);
            writer.Write(this.goingUp);
            // Speed is widened to double here, and loadData narrows it back to float; the order
            // flag-then-speed must match loadData.
            writer.Write((double)this.speed);
        }

        public void loadData(ref FileStream fs)
        {
            loadObjData(ref fs);
            BinaryReader reader = new BinaryReader(fs);
            this.goingUp = reader.ReadBoolean();
            this.speed = (float)reader.ReadDouble();
            this.speed = 0.1f;
        }

        /// <summary>
        /// Returns pixels per second signed by goingUp rather than by the sign of speed. With speed
        /// 0.1 and a tile size of 32 this gives -3.2 when going up and 3.2 otherwise.
        /// </summary>
        public float getSpeed()
        {
            if (goingUp == true)
            {
                return -this.speed * World.tileSize;
            }
            else
            {
                return this.speed * World.tileSize;
            }
        }

        public static void LoadContent(ContentManager Content)
        {
            texture = Content.Load<Texture2D>("items/elevator");
        }

        public override void update(float deltaTime)
        {
            // Moves by speed times tileSize times seconds. With speed 0.1, tiles of 32 and a 1/60
            // s frame that is about 0.053 px.
            this.position.Y += this.speed * World.tileSize * deltaTime;
            // Top stop. Zeroing speed parks the elevator until something sets Speed again.
            if (this.position.Y < this.rope.getTopY() - World.tileSize / 8)
            {
                this.position.Y = this.rope.getTopY() - World.tileSize / 8;
                this.speed = 0;
            }
            if (this.position.Y >= this.rope.getEndY() - World.tileSize / 4)
            {
                this.position.Y = this.rope.getEndY() - World.tileSize / 4;
                this.speed = 0;
            }
        }


        public override void draw(SpriteBatch spriteBatch, Vector2 camera, Vector2 cameraSize)
        {
            // Repeats the update clamp, so a position changed between update and draw is still
            // drawn inside the rope's range.
            if (this.position.Y < this.rope.getTopY() - World.tileSize / 8)
            {
                this.position.Y = this.rope.getTopY() - World.tileSize / 8;
                this.speed = 0;
            }
            if (this.position.Y >= this.rope.getEndY() - World.tileSize / 4)
            {
                this.position.Y = this.rope.getEndY() - World.tileSize / 4;
                this.speed = 0;
            }
            Rectangle dest = new Rectangle();
            dest.Width = (int)this.size.X;
            // Drawn height is always half a tile, whatever size.Y holds.
            dest.Height = World.tileSize / 2;
            dest.X = (int)this.position.X - (int)camera.X;
            dest.Y = (int)this.position.Y - (int)camera.Y;
            spriteBatch.Draw(texture, dest, Color.White);
        }

    }
}
