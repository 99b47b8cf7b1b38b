/*
 * Base class for world objects. It holds position, velocity and size in pixels and reads and
 * writes them in binary. Its virtual update and draw throw, so a subclass that is updated or drawn
 * through these must override them. Subclasses call saveObjData and loadObjData before their own
 * fields so the stream stays in step.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Miner
{
    public class Obj
    {
        public Vector2 position;
        public Vector2 velocity;
        public Vector2 size;
        public bool touchingFloor;

        /// <summary>
        /// Defaults to a square one tile wide.
        /// </summary>
        public Obj()
        {
            size.X = World.tileSize;
            size.Y = World.tileSize; 
        }

        /// <summary>
        /// Components are written as doubles, and loadObjData reads doubles and narrows them to
        /// float, so the two formats must stay matched.
        /// </summary>
        public void saveObjData(ref System.IO.FileStream fs)
        {
            System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(fs);

            binWriter.Write((double)position.X);
            binWriter.Write((double)position.Y);
            binWriter.Write((double)velocity.X);
            binWriter.Write((double)velocity.Y);
            binWriter.Write((double)size.X);
            binWriter.Write((double)size.Y);
            binWriter.Write(touchingFloor);
        }

        public void loadObjData(ref System.IO.FileStream fs)
        {
            System.IO.BinaryReader binReader = new System.IO.BinaryReader(fs);

            position.X = (float)binReader.ReadDouble();
            position.Y = (float)binReader.ReadDouble();
            velocity.X = (float)binReader.ReadDouble();
            velocity.Y = (float)binReader.ReadDouble();
            size.X = (float)binReader.ReadDouble();
            size.Y = (float)binReader.ReadDouble();
            touchingFloor = binReader.ReadBoolean();
        }

        public Rectangle getRectangle()
        {
            // Casting truncates toward zero, so fractional positions are rounded toward zero.
            return new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y);
        }

        /// <summary>
        /// Scenery overrides this; Boulder declares its own update that takes a World, so it does
        /// not replace this one.
        /// </summary>
        public virtual void update(float deltaTime)
        {
            throw new System.Exception("Child classes update should be called");
        }

        public virtual void draw(SpriteBatch spriteBatch, Vector2 camera, Vector2 cameraSize)
        {
            throw new System.Exception("Child classes draw should be called");
        }
    }
}
