/*
 * Draws a credits panel over the running game view and returns to the main menu when any of
 * several confirm or back keys is hit. The base update runs first each frame, then the key flags
 * are checked. Drawing fades the shared menu text colours by the transition value and restores
 * full alpha afterwards.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Miner {
    internal class CreditsScreen : MenuBase {
        public CreditsScreen(Minor game, GameState previousState) : base(game, GameState.Credits, previousState) {
            menuChoice = 0;
        }

        public override void update(float deltaTime) {
            base.update(deltaTime);
            if (game.keyStartHit || game.keyEnterHit || game.keyXHit || game.keyBHit || game.keyBackHit || game.keyEscapeHit) {
                game.setGameState(GameState.MainMenu);
            }
        }

        public override void draw(SpriteBatch spriteBatch, GameTime gameTime) {
            // These colours are static and shared, so their alpha is reset to 255 at the end of
            // draw; a transition of 0.5 gives alpha 127.
            Minor.menuTextColour.A = (byte)(255 * transition);
            Minor.menuTextSelectedColour.A = (byte)(255 * transition);
            game.drawGame(gameTime);
            Color baseColor = Color.White;
            float width = 0.8f;
            float height = 0.8f;
            float top = 0.1f;
            float left = 0.1f;
            // Covers the middle 80% of the screen, so 1280x720 gives a panel of (128, 72, 1024,
            // 576).
            Rectangle dim = new Rectangle((int)(left * game.getScreenWidth()), (int)(top * game.getScreenHeight()),
                (int)(width * game.getScreenWidth()), (int)(height * game.getScreenHeight()));
            spriteBatch.Begin();
            spriteBatch.Draw(game.menuTexture, dim, Minor.menuColour);
            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(14)], "Credits\n\nGame design / Graphics / Programming:\n   Alex Sample\n   Sam Sample\n\nMusic:\n   Sam Sample\n\nController button icons created by Chris aka Pixelwright\n\n",
                new Vector2((left + 0.01f) * game.getScreenWidth(), (0.1f) * game.getScreenHeight()), baseColor);
            // This sits at 85% of the height, above the panel's bottom edge at 90%.
            Minor.drawString(spriteBatch, 18, "{b} Back", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.85f), Color.White);
            spriteBatch.End();
            Minor.menuTextColour.A = 255;
            Minor.menuTextSelectedColour.A = 255;
        }

    }
}
