/*
 * Runs the title screen, which waits for the guide overlay to close, creates a game if none exists
 * yet, and keeps the intro music looping. It then waits for Start on any gamepad or a released
 * Enter key. Either input sets splashFade to 0, after which the value climbs by deltaTime each
 * update. draw covers the screen with the dark texture at an opacity that follows splashFade. Once
 * splashFade reaches 1, the game switches to the main menu with generalFader already at 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Miner
{
    class SplashScreen : MenuBase
    {
        private KeyboardState previousKeyBoardState;
        private float splashFade;


        public SplashScreen(Minor game, GameState previousState):base(game, GameState.SplashScreen, previousState)
        {
            // -1 means waiting for input; any value outside 0 to 1 sends update into the
            // controller polling branch.
            splashFade = -1;

        }


        public override void update(float deltaTime)
        {
            // wait until the IsVisible flag says false then finish the splash screen
            if (Guide.IsVisible == true)
                return;

            if (game.player == null)
                game.newGame();

            // Play errors are swallowed, so a missing instance stays null, or a stopped one stays
            // stopped, and the next update tries again.
            if (MediaPlayer.GameHasControl == true)
            {
                if (game.introMusicInstance == null)
                {
                    try
                    {
                        game.introMusicInstance = game.introMusic.Play(1.0f, 0.0f, 0.0f, true);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    if (game.introMusicInstance.State == Microsoft.Xna.Framework.Audio.SoundState.Stopped)
                    {
                        try
                        {
                            game.introMusicInstance = game.introMusic.Play(1.0f, 0.0f, 0.0f, true);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // Once input starts the fade, polling stops. The value can overshoot 1 here, and the
            // check below then switches menus in the same update.
            if (splashFade >= 0 && splashFade <= 1)
            {
                splashFade += deltaTime;
            }
            else
            {
                Minor.currentPlayer = PlayerIndex.One;
                // Pads are checked in order from One to Four, so the lowest-numbered pad holding
                // Start becomes the current player.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    if (GamePad.GetState(i).Buttons.Start == ButtonState.Pressed)
                    {
                        Minor.currentPlayer = i;
                        splashFade = 0;
                        Minor.gamer = Gamer.SignedInGamers[Minor.currentPlayer];
                        return;
                    }
                }

                KeyboardState newState = Keyboard.GetState();
                // Enter counts only on release, meaning it was down last frame and is up now, so a
                // key already held when this screen opens needs a fresh press.
                if (newState.IsKeyUp(Keys.Enter) == true && previousKeyBoardState.IsKeyDown(Keys.Enter) == true)
                {
                    game.preferKeyboard = true;
                    splashFade = 0;
                }

                previousKeyBoardState = newState;
            }

            if (splashFade >= 1)
            {
                // skip making menu transition
                Minor.generalFader = 1.0f;
                game.setGameState(GameState.MainMenu);
            }
        }

        public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin();
            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Press Start", new Vector2((game.getScreenWidth() / 2) - (64 * Minor.screenScale), game.getScreenHeight() * 0.65f), Color.Black);
            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(14)], "Copyright   Alex Example & Sam Example   2009", new Vector2(game.getScreenWidth() * 0.10f, game.getScreenHeight() * 0.83f), new Color(0, 0, 0, 196));

            // Opacity is splashFade clamped to 0 to 1 and scaled to 255. At -1 while waiting it is
            // 0, which is invisible, and at 0.5 it is 127.
            spriteBatch.Draw(game.dark, new Rectangle(0, 0, game.getScreenWidth(), game.getScreenHeight()), new Color(255, 255, 255, (byte)(System.Math.Max(0.0f, System.Math.Min(1.0f, splashFade)) * 255)));
            spriteBatch.End();
        }

    }
}
