/*
 * Tells the player why they blacked out and that they were carried to the surface, then returns to
 * the previous state. The cause text comes from the death flags and from whether lantern oil is
 * under 10, so the same cause gets darker wording when the lantern was nearly empty. A teleporter
 * death skips the message: both update and draw go straight back to the previous state and clear
 * the dead flag. Enter clears all cause flags and the dead flag before leaving.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Miner
{
    class PlayerUnconsciousMenu : MenuBase
    {

        public PlayerUnconsciousMenu(Minor game, GameState previousState) :
            base(game, GameState.TeleporterMenu, previousState)
        {
            menuChoice = 0;
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);

            // Checked before Enter every frame, so a teleporter death leaves at once without
            // waiting for input; its cause flag is left set here.
            if (game.player.DiedByTeleporter == true)
            {
                game.setGameState(this.previousState);
                game.player.isDead = false;
            }
            // Confirming clears every cause flag, so the next time this menu opens it shows only
            // the new cause.
            if (game.keyEnterHit)
            {
                game.player.DiedByBoulder= false;
                game.player.DiedByFall= false;
                game.player.DiedByTeleporter = false;
                game.player.isDead = false;
                game.setGameState(this.previousState);
            }
            GamePad.SetVibration(Minor.currentPlayer, 0, 0);
        }

        public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Minor.menuTextColour.A = (byte)(255 * transition);
            Minor.menuTextSelectedColour.A = (byte)(255 * transition);
            game.drawGame(gameTime);
            Color color = Color.White;
            Color BackColor = Color.Gray;
            float width = 0.8f;
            float height = 0.8f;
            float top = 0.1f;
            float left = 0.1f;
            Rectangle rect = new Rectangle();
            float boxSize = 0.08f;
            int itemBoxesAcross = (int)(width / boxSize);
            Rectangle viewBox = new Rectangle((int)(left * game.getScreenWidth()), (int)(top * game.getScreenHeight()), (int)(width * game.getScreenWidth()), (int)(height * game.getScreenHeight()));

            spriteBatch.Begin();
            // Black cover whose alpha follows transition. It spans three screen widths starting at
            // x = -100, so it covers the whole screen.
            spriteBatch.Draw(game.dark, new Rectangle(-100, 0, game.getScreenWidth() * 3, game.getScreenHeight()), new Color((byte)0,(byte)0,(byte)0,(byte)(255*transition)));
            string explanation = "";
            if (game.player.DiedByTeleporter == false)
            {
                // Oil below 10 picks the dark-lantern wording; for example, 9 gives the dark text
                // and 10 gives the plain one.
                if (game.player.getLanternOilAmount() < 10)
                {
                    if (game.player.DiedByBoulder == true)
                    {
                        explanation = "Digging under boulders in the\ndark is dangerous.";
                    }
                    // Checked after the boulder case, so when both flags are set the fall text
                    // wins. When neither is set the explanation stays empty and the message opens
                    // with blank lines.
                    if (game.player.DiedByFall == true)
                    {
                        explanation = "You have fallen from a great\nheight in the dark.";
                    }
                }
                else
                {
                    if (game.player.DiedByBoulder == true)
                    {
                        explanation = "You were hit by a falling boulder.";
                    }
                    if (game.player.DiedByFall == true)
                    {
                        explanation = "You have fallen from a great height.";
                    }
                }
                game.drawMessage(spriteBatch, new Vector2(1f, 1f), "\n\n" + explanation + "\nYou have fallen unconscious.\n\nFortunately you have been rescued and\nreturned to the surface.\n\nUnfortunately the resources you\nmined have been lost.\n\n\n{a} Continue", transition);
            }
            else
            {
                // draw also leaves on a teleporter death, covering the frame in which update has
                // not yet run.
                game.setGameState(this.previousState);
                game.player.isDead = false;
            }
            if (transitionIn == false)
            {
                // While leaving, a second full-screen layer of the dark texture is drawn with a
                // white tint whose alpha follows transition.
                spriteBatch.Draw(game.dark, new Rectangle(0, 0, game.getScreenWidth(), game.getScreenHeight()), new Color((byte)255, (byte)255, (byte)255, (byte)(255 * transition)));
            }
            spriteBatch.End();
            Minor.menuTextColour.A = 255;
            Minor.menuTextSelectedColour.A = 255;
            GamePad.SetVibration(Minor.currentPlayer, 0, 0);
        }

    }
}
