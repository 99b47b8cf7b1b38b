/*
 * Short-lived text or image particles: both public constructors go through the private one, which
 * picks a random velocity and sets the shared fields. Each frame, update ages the particle,
 * applies its force, and moves it according to its reaction flags. When the particle's life is
 * over it sets a flag that its owner reads through getDeleteMe. draw fades the alpha during the
 * fade period. saveData and the stream constructor write and read the same fields in the same
 * order; an image particle always comes back with the dirt texture.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Miner
{
    /// <summary>
    /// A short lived piece of text or a small tinted image, such as dirt from a dug tile,
    /// a firework spark or the name of a found resource.
    /// It is fully visible for time ms, then fades out over fade ms.
    /// </summary>
    public class Particle : Obj
    {
        const int fontHeight = 18;

        int time;
        int fade;
        /// <summary>
        /// Age in whole milliseconds, compared against time and time + fade.
        /// </summary>
        int elapsedTime;
        PARTICLE_REACTION reaction;
        Color colour;
        float bounce;
        Vector2 force;
        string text;
        Texture2D texture;
        bool deleteMe;

        public Particle(ref System.IO.FileStream fs)
        {
            loadObjData(ref fs);
            System.IO.BinaryReader binReader = new System.IO.BinaryReader(fs);

            time = binReader.ReadInt32();
            fade = binReader.ReadInt32();
            elapsedTime = binReader.ReadInt32();
            reaction = (PARTICLE_REACTION)binReader.ReadInt32();
            // C# evaluates the arguments left to right, so R, G, B and A are read in the order
            // saveData wrote them.
            colour = new Color(binReader.ReadByte(), binReader.ReadByte(), binReader.ReadByte(), binReader.ReadByte());
            bounce = binReader.ReadSingle();
            force.X = binReader.ReadSingle();
            force.Y = binReader.ReadSingle();
            // The flag says whether a text follows; without one, the particle is restored as a
            // dirt image, whatever texture it had before.
            if (binReader.ReadBoolean())
                text = binReader.ReadString();
            else
                texture = World.dirtParticleTexture;
            deleteMe = false;
        }

        public Particle(Vector2 position, Vector2 velocityMin, Vector2 velocityMax, Vector2 force, int time, int fade,
            PARTICLE_REACTION reaction, string text, Color colour)
            : this(position, velocityMin, velocityMax, force, time, fade, reaction, colour, 0.0f)
        {
            this.text = text;
            // A text particle is one pixel in size.
            size.X = 1;
            size.Y = 1;
        }

        public Particle(Vector2 position, Vector2 velocityMin, Vector2 velocityMax, Vector2 force, int time, int fade,
            PARTICLE_REACTION reaction, Texture2D texture, Color colour, float bounce)
            : this(position, velocityMin, velocityMax, force, time, fade, reaction, colour, bounce)
        {
            this.texture = texture;
            // The size is the texture's own pixel size; a null texture throws here.
            size.X = texture.Width;
            size.Y = texture.Height;
        }

        private Particle(Vector2 position, Vector2 velocityMin, Vector2 velocityMax, Vector2 force, int time, int fade,
            PARTICLE_REACTION reaction, Color colour, float bounce)
        {
            this.position = position;
            // Each axis is picked uniformly between min and max: with min -50, max 50 and
            // NextDouble 0.25, this gives -25.
            velocity.X = velocityMin.X + (float)Minor.rnd.NextDouble() * (velocityMax.X - velocityMin.X);
            velocity.Y = velocityMin.Y + (float)Minor.rnd.NextDouble() * (velocityMax.Y - velocityMin.Y);
            this.force = force;
            this.time = time;
            this.fade = fade;
            this.reaction = reaction;
            this.colour = colour;
            this.bounce = bounce;
            elapsedTime = 0;
            deleteMe = false;
        }

        public void saveData(ref System.IO.FileStream fs)
        {
            saveObjData(ref fs);
            System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(fs);

            binWriter.Write(time);
            binWriter.Write(fade);
            binWriter.Write(elapsedTime);
            binWriter.Write((int)reaction);
            binWriter.Write(colour.R);
            binWriter.Write(colour.G);
            binWriter.Write(colour.B);
            binWriter.Write(colour.A);
            binWriter.Write(bounce);
            binWriter.Write(force.X);
            binWriter.Write(force.Y);
            // The flag is written first, so the loader knows whether a string follows.
            binWriter.Write(text != null);
            if (text != null)
                binWriter.Write(text);
        }

        public bool getDeleteMe()
        {
            return deleteMe;
        }

        public void update(float deltaTime, World world)
        {
            // Each frame's milliseconds are truncated, so a deltaTime of 0.0166 adds 16. Once the
            // age reaches time + fade, the particle is marked, but it still moves this frame.
            elapsedTime += (int)(deltaTime * 1000);
            if (elapsedTime >= time + fade)
                deleteMe = true;

            // force acts as an acceleration and is added before the move.
            velocity += force * deltaTime;

            // The flags are checked in order: with no world or NONE, the particle moves freely;
            // BOUNCE comes before SLIDE, and with neither, the particle moves and is deleted once
            // it overlaps solid map.
            if (world == null || reaction == PARTICLE_REACTION.NONE)
            {
                position += velocity * deltaTime;
            }
            else if ((reaction & PARTICLE_REACTION.BOUNCE) > 0)
            {
                if (world.objectMapSolidCollisionBounce(this, deltaTime))
                    velocity *= bounce;
            }
            else if ((reaction & PARTICLE_REACTION.SLIDE) > 0)
            {
                world.objectMapSolidCollision(this, deltaTime);
            }
            else
            {
                position += velocity * deltaTime;
                if (world.objectMapSolidOverlap(this))
                    deleteMe = true;
            }
        }

        public override void draw(SpriteBatch spriteBatch, Vector2 camera, Vector2 cameraSize)
        {
            if (deleteMe)
                return;

            Color drawColour = colour;
            // During the fade the alpha drops linearly: with time 1000, fade 500 and age 1250, an
            // alpha of 255 becomes 127. With a fade of 0, any age past time has already marked the
            // particle, and the early return above skips the draw.
            if (elapsedTime > time)
                drawColour.A = (byte)(colour.A * (1.0f - (float)(elapsedTime - time) / fade));

            // Position and camera are truncated separately, to whole pixels.
            Vector2 drawPosition = new Vector2((int)position.X - (int)camera.X, (int)position.Y - (int)camera.Y);
            if (text != null)
            {
                Minor.drawString(spriteBatch, fontHeight, text, drawPosition, drawColour);
            }
            else
            {
                Rectangle destRect = new Rectangle((int)drawPosition.X, (int)drawPosition.Y, (int)size.X, (int)size.Y);
                spriteBatch.Draw(texture, destRect, drawColour);
            }
        }
    }
}
