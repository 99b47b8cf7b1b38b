/*
 * Plays the ending sequence after the crystal is found: the screen fades to black over the running
 * game, fades back in, then fireworks burst across the sky until the player continues to a message
 * offering three next steps. currentScene moves one way through FadeToBlack, FadeFromBlack,
 * FireWorks and MessageDisplay, and both update and draw branch on it. update changes fadeAmount
 * and draw turns it into the opacity of a black overlay. coolDown holds back the final choice for
 * a moment. Leaving the menu through any of the three choices grants a one-time money reward.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;


namespace Miner
{
    class FoundCrystalMenu : MenuBase
    {
        /// <summary>
        /// Milliseconds left before choices in MessageDisplay are accepted. It starts at 2000 and
        /// is reset to 1000 when the fireworks begin, so the choice keys do nothing until at least
        /// a second after the fireworks start.
        /// </summary>
        int coolDown;
        /// <summary>
        /// Makes sure the reward in update is paid only once, even if update runs again after the
        /// game state has changed.
        /// </summary>
        bool givenMoney;
        /// <summary>
        /// Opacity of the black overlay, from 0 (clear) to 1 (fully black), driven by update during
        /// the two fade scenes.
        /// </summary>
        float fadeAmount;
        EndScenes currentScene;
        ParticleSystem partSys;

        /// <summary>
        /// Stops and clears both music instances so that update sees aboveMusicInstance as null and
        /// starts the final track. Any exception from stopping is swallowed so the menu still
        /// opens.
        /// </summary>
        public FoundCrystalMenu(Minor game, GameState previousState)
            : base(game, GameState.TeleporterMenu, previousState)
        {
            try
            {
                if (game.belowMusicInstance != null)
                {
                    game.belowMusicInstance.Stop();
                    game.belowMusicInstance = null;
                }
                if (game.aboveMusicInstance != null)
                {
                    game.aboveMusicInstance.Stop();
                    game.aboveMusicInstance = null;
                }
            }
            catch
            {
            }
            partSys = new ParticleSystem();
            fadeAmount = 0f;
            currentScene = EndScenes.FadeToBlack;
            givenMoney = false;
            coolDown = 2000;
            menuChoice = 0;
        }
        /// <summary>
        /// Returns true in every scene except the first fade to black.
        /// </summary>
        public bool moveCamera()
        {
            if (currentScene != EndScenes.FadeToBlack)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds one burst of 170 particles at a world position. Each particle gets a random
        /// direction and speed and shares a constant downward pull, so the burst spreads out and
        /// then sags.
        /// </summary>
        void createFireWork(Vector2 position, Color colour)
        {
            //Particle
            Vector2 force, velocity;
            velocity = new Vector2(0f, 0f);
            force = new Vector2(0f, 300f);
            int time = 700;
            int fade = 1000;
            for (int i = 0; i < 170; i++)
            {
                //create a particle moving out away for centre
                float angle = (float)Minor.rnd.NextDouble() * (float)Math.PI * 2;
                // Speed is uniform between 10 and 290.
                float speed = (float)Minor.rnd.NextDouble() * 280.0f + 10;

                // Horizontal velocity is scaled by 1.35, so the burst is wider than it is tall.
                velocity.X = ((float)Math.Cos(angle) * speed)*1.35f;
                velocity.Y = (float)Math.Sin(angle) * speed;


                Particle part = new Particle(position, velocity, velocity,
                    force, time, fade, PARTICLE_REACTION.NONE, game.fireworkImage, colour,0f);
                partSys.addParticle(part);
            }
        }
        /// <summary>
        /// Advances the scene state machine once per frame. deltaTime is in seconds, as the
        /// conversion to milliseconds shows.
        /// </summary>
        public override void update(float deltaTime)
        {
            base.update(deltaTime);
            if (coolDown > 0)
            {
                // The counter can go slightly below zero on the last step; every check on it uses
                // <= 0.
                coolDown -= (int)(deltaTime * 1000);
            }
            if (currentScene == EndScenes.FadeToBlack)
            {
                if (fadeAmount < 1f)
                {
                    // At 0.2 per second the fade to black takes about 5 seconds.
                    fadeAmount += deltaTime * 0.2f;
                }
                if (fadeAmount >= 1f)
                {
                    currentScene = EndScenes.FadeFromBlack;
                    // Clamps the value so the fade back starts from exactly fully black.
                    fadeAmount = 1f;
                }
            }
            else if (currentScene == EndScenes.FadeFromBlack)
            {
                if (fadeAmount > 0f)
                {
                    // Fading back is three times faster, about 1.7 seconds from 1 to 0.
                    fadeAmount -= deltaTime * 0.6f;
                }
                if (fadeAmount <= 0)
                {
                    fadeAmount = 0;
                    currentScene = EndScenes.FireWorks;
                    coolDown = 1000;
                }
            }
            else if (currentScene == EndScenes.FireWorks || currentScene == EndScenes.MessageDisplay)
            {
              
                try
                {
                    // Starts the final track only once, because the constructor cleared this
                    // reference. Playback errors are ignored.
                    if (game.aboveMusicInstance == null)
                    {
                        game.aboveMusicInstance = game.finalMusic.Play(1f, 0f, 0f, false);
                    }
                   
                }
                catch
                {

                }
                partSys.update(deltaTime, null);

                // A 6% chance per update call, so how often bursts appear depends on the frame
                // rate. At 60 updates a second it averages about 3.6 bursts per second.
                if (Minor.rnd.NextDouble() < 0.06d)
                {
                    Vector2 pos;
                    pos = new Vector2();
                    // Picks a random point inside the current camera view, in world coordinates.
                    pos.X = game.getCamera().X + game.getCameraSize().X * (float)Minor.rnd.NextDouble();
                    pos.Y = game.getCamera().Y + game.getCameraSize().Y * (float)Minor.rnd.NextDouble();
                    // Fireworks spawn only above the row seven tiles over earthTop, so none appear
                    // underground.
                    if (pos.Y < (Minor.earthTop - 7) * World.tileSize)
                    {
                        double t = Minor.rnd.NextDouble();
                        Color colour = Color.White;
                        // Each tenth of the [0,1) range picks one colour. NextDouble never reaches
                        // 1, so the last branch catches everything from 0.9 up.
                        if (t < 0.1)
                        {
                            colour = Color.Red;
                        }
                        else if (t < 0.2)
                        {
                            colour = Color.Blue;
                        }
                        else if (t < 0.3)
                        {
                            colour = Color.Green;
                        }
                        else if (t < 0.4)
                        {
                            colour = Color.Cyan;
                        }
                        else if (t < 0.5)
                        {
                            colour = Color.Crimson;
                        }
                        else if (t < 0.6)
                        {
                            colour = Color.MediumOrchid;

                        }
                        else if (t < 0.7)
                        {
                            colour = Color.MidnightBlue;
                        }
                        else if (t < 0.8)
                        {
                            colour = Color.Honeydew;
                        }
                        else if (t < 0.9)
                        {
                            colour = Color.Goldenrod;
                        }
                        else if (t <= 1.0)
                        {
                            colour = Color.Fuchsia;
                        }

                        // Pan is the burst's horizontal place in the view, moved into -0.5..0.5.
                        // For example, a burst three quarters of the way across gives 0.75 - 0.5 =
                        // 0.25, slightly right.
                        float xPos =(pos.X - game.getCamera().X)/ game.getCameraSize().X;
                        xPos -= 0.5f;
                        Minor.boulderImpactSound.Play(0.8f, 0f, xPos, false);
                        createFireWork(pos, colour);
                    }
                }
                if (currentScene == EndScenes.FireWorks)
                {
                    if (game.keyEnterHit || game.keyStartHit)
                    {
                        // Setting transition to 0 makes the message, which is drawn with
                        // transition as its alpha, fade in rather than appear at once.
                        transition = 0f;
                        currentScene = EndScenes.MessageDisplay;
                    }
                }
                else if (currentScene == EndScenes.MessageDisplay)
                {
                    if (coolDown <= 0)
                    {
                        if (game.keyYHit)
                        {
                            // Clears the found flag before building the new mine, then returns to
                            // the state the menu was opened from.
                            game.FoundCrystal = false;
                            game.newMine();
                            game.setGameState(previousState);
                            if (game.aboveMusicInstance != null)
                            {
                                game.aboveMusicInstance.Stop();
                            }
                        }
                        else if (game.keyBHit)
                        {
                            game.setGameState(previousState);
                            if (game.aboveMusicInstance != null)
                            {
                                game.aboveMusicInstance.Stop();
                            }
                        }
                        else if (game.keyXHit)
                        {
                            game.player.teleport();
                            game.setGameState(previousState);
                            if (game.aboveMusicInstance != null)
                            {
                                game.aboveMusicInstance.Stop();
                            }
                        }
                        // Any of the three choices changes the game state, so the reward is paid
                        // on whichever one leaves this menu.
                        if (game.getGameState() != GameState.FoundCrystalMenu)
                        {
                            if (givenMoney == false)
                            {
                                givenMoney = true;
                                game.player.increaseMoney(10000000);
                            }
                        }
                    }
                }
            }
            // Switches off controller rumble on every update.
            GamePad.SetVibration(Minor.currentPlayer, 0f, 0f);
        }
        /// <summary>
        /// Draws the game world first, then layers the message, fireworks and fade overlay on top
        /// according to the scene.
        /// </summary>
        public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The shared menu text colours take their alpha from transition for this draw and are
            // reset to opaque at the end, so other menus are not left faded.
            Minor.menuTextColour.A = (byte)(255f * transition);
            Minor.menuTextSelectedColour.A = (byte)(255f * transition);
            game.drawGame(gameTime);
            if (currentScene == EndScenes.FireWorks || currentScene == EndScenes.MessageDisplay || currentScene == EndScenes.FadeFromBlack)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                // Once the fade back begins, the message box is drawn with an empty string at full
                // alpha.
                game.drawMessage(spriteBatch,new Vector2(3f,3f), "",1.0f);
                
                if (currentScene == EndScenes.FireWorks)
                {
                    Minor.drawString(spriteBatch, 16,"{a} Continue",new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.85f), Color.White);
                }
                spriteBatch.End();
            }
            if (currentScene == EndScenes.FireWorks || currentScene == EndScenes.MessageDisplay)
            {
                // Particles are drawn with additive blending, so overlapping bursts brighten each
                // other.
                spriteBatch.Begin(SpriteBlendMode.Additive);
                partSys.draw(spriteBatch, game.getCamera(),game.getCameraSize());
                spriteBatch.End();
            }
            if (currentScene == EndScenes.MessageDisplay)
            {
                spriteBatch.Begin();
                game.drawMessage(spriteBatch,new Vector2(1f,0.45f),"You have found the largest diamond on earth!\n\nYour lifes work is now complete having achieved\nwhat no other person ever has!\n\nChoose your next step carefully:\n{x} Return to the surface.\n{y} Start a new mine, but retain your items.\n{b} Stay here.\n",transition);
                spriteBatch.End();
            }
            if (currentScene == EndScenes.FadeToBlack || currentScene == EndScenes.FadeFromBlack)
            {
                spriteBatch.Begin();
                // Covers the whole screen with black at 255 × fadeAmount alpha. For example,
                // fadeAmount 0.5 gives alpha 127.
                spriteBatch.Draw(game.dark, new Rectangle(0, 0, game.getScreenWidth(), game.getScreenHeight()), new Color((byte)0, (byte)0, (byte)0, (byte)(255f * fadeAmount)));
                spriteBatch.End();
            }
            Minor.menuTextColour.A = 255;
            Minor.menuTextSelectedColour.A = 255;
            GamePad.SetVibration(Minor.currentPlayer, 0f, 0f);
        }
    }
}
