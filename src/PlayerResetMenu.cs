/*
 * Confirms giving up and waiting for rescue. Enter kills the player, then clears every death-cause
 * flag and the dead flag before going back to the previous state. Back or B returns to that state
 * without changes. It registers itself with MenuBase under GameState.TeleporterMenu. draw puts a
 * message box, faded by transition, over the running game, and both update and draw switch off pad
 * vibration every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Miner
{
    class PlayerResetMenu : MenuBase
    {
        public PlayerResetMenu(Minor game, GameState previousState) :
            base(game, GameState.TeleporterMenu, previousState)
        {

        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);

            if (game.keyEnterHit)
            {
                // The flags are cleared after kill, so the player never reaches the previous state
                // still flagged dead or carrying a death cause.
                game.player.kill();                
                game.player.DiedByBoulder= false;
                game.player.DiedByFall= false;
                game.player.DiedByTeleporter = false;
                game.player.isDead = false;
                game.setGameState(this.previousState);
            }

            if (game.keyBackHit || game.keyBHit)
            {
                game.setGameState(this.previousState);
            }
            // Runs every frame, so any rumble started elsewhere stops while this prompt is open.
            GamePad.SetVibration(Minor.currentPlayer, 0, 0);
        }

        public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The menu text alpha follows the fade while drawing and goes back to 255 afterwards,
            // because these colours are shared statics.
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
            // The message box is sized and faded by transition; {a} and {b} are tokens passed to
            // drawMessage, which renders the shown button prompts.
            game.drawMessage(spriteBatch, new Vector2(0.8f, 0.4f), "By waiting for rescue\nyou will lose your mined resources,\nbut return to the surface.\n\n\n{a} Continue\n{b} Back", transition);
            spriteBatch.End();

            Minor.menuTextColour.A = 255;
            Minor.menuTextSelectedColour.A = 255;
            GamePad.SetVibration(Minor.currentPlayer, 0, 0);
        }

    }
}
