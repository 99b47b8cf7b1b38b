/*
 * Keeps a list of at most 1024 particles, updates and draws them, and removes any that flag
 * themselves for deletion. The save format is a particle count followed by each particle's own
 * data. Loading appends to the current list and goes through the same cap.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Miner
{
    public class ParticleSystem
    {
        /// <summary>
        /// Once the list reaches this size, addParticle silently drops new particles, including
        /// during load.
        /// </summary>
        const int maxParticles = 1024;

        List<Particle> particles;

        public ParticleSystem()
        {
            particles = new List<Particle>();
        }

        public void saveData(ref System.IO.FileStream fs)
        {
            System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(fs);

            // The count is written first so loadData knows how many particle records follow in the
            // stream.
            binWriter.Write(particles.Count);
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].saveData(ref fs);
            }
        }

        public void loadData(ref System.IO.FileStream fs)
        {
            System.IO.BinaryReader binReader = new System.IO.BinaryReader(fs);

            int count = binReader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Each particle is read from the stream before the cap is checked, so records
                // beyond 1024 are still consumed and the stream position stays correct.
                addParticle(new Particle(ref fs));
            }
        }


        public void addParticle(Particle newParticle)
        {
            if (particles.Count >= maxParticles)
                return;

            particles.Add(newParticle);
        }

        public void update(float deltaTime, World world)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].update(deltaTime, world);
                // With no world, horizontal speed is damped by 2% per update call, not per second.
                if (world == null)
                    particles[i].velocity.X *= 0.98f;
                if (particles[i].getDeleteMe() == true)
                {
                    particles.RemoveAt(i);
                    // Steps back so the element shifted into slot i is not skipped.
                    i--;
                }
            }
        }

        public void draw(SpriteBatch spriteBatch, Vector2 camera, Vector2 cameraSize)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].draw(spriteBatch, camera, cameraSize);
            }
        }
    }
}
