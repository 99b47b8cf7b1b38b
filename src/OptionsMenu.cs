/*
 * Shows a three-entry options screen: switch between the extended and normal viewable area, choose
 * a storage device, or go back to the main menu. update moves a clamped selection using keyboard
 * flags or the left thumbstick and acts on Enter. It also checks an asynchronous storage-device
 * selector on each frame until that finishes. draw lists the entries and highlights and indents
 * the selected one. No input is handled while the system Guide is visible.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Miner
{
    public class OptionsMenu : MenuBase
    {
        /// <summary>
        /// Handle of the pending storage-device selector, checked in update while GameSaveRequested
        /// is set.
        /// </summary>
        IAsyncResult result;
        /// <summary>
        /// True while a device selector is open, so Enter cannot open a second one.
        /// </summary>
        bool GameSaveRequested = false;

        public OptionsMenu(Minor game, GameState previousState)
            : base(game, GameState.OptionsMenu, previousState)
        {
            menuChoice = 0;
        }
        public override void update( float deltaTime )
        {
            base.update( deltaTime );

            // All input and the selector check are skipped while the Guide overlay is showing, so
            // the pending request only completes after it closes.
            if (!Guide.IsVisible)
            {
                if (GamePad.GetState(Minor.currentPlayer).Buttons.Back == 
                    ButtonState.Pressed|| game.keyBHit || game.keyEscapeHit)
                {
                    game.setGameState(GameState.MainMenu);
                }
                GamePadState theState = GamePad.GetState(Minor.currentPlayer);
                if (theState.IsConnected)
                {
                    // The stick adds to menuChange at 10 × tilt per second. At full tilt it
                    // reaches 1 after about 0.1 s, moves one entry and resets, which gives steady
                    // auto-repeat while the stick is held.
                    if (theState.ThumbSticks.Left.Y > 0.01f)
                    {
                        menuChange += deltaTime * 10f * theState.ThumbSticks.Left.Y;
                    }
                    else if (theState.ThumbSticks.Left.Y < -0.01f)
                    {
                        menuChange += deltaTime * 10f * theState.ThumbSticks.Left.Y;
                    }
                    else
                    {
                        // Inside the dead zone the accumulator is cleared, so a slight tilt cannot
                        // creep toward a step over time.
                        menuChange = 0f;
                    }
                }
                // A positive (up) accumulation moves the selection toward entry 0, and the result
                // is held at 0.
                if (game.keyUpHit || menuChange >= 1f)
                {
                    menuChoice -= 1;
                    if (menuChoice < 0)
                    {
                        menuChoice = 0;
                    }
                }
                if (game.keyDownHit || menuChange <= -1f)
                {
                    menuChoice += 1;
                    // Entry 2 (Back) is the last entry.
                    if (menuChoice > 2)
                    {
                        menuChoice = 2;
                    }
                }
                // Only values past ±1 are cleared here, after the step has been taken.
                if (menuChange < -1f)
                    menuChange = 0f;
                if (menuChange > 1f)
                    menuChange = 0f;
                if (game.keyEnterHit)
                {
                    if (menuChoice == 0)
                    {
                        // Switches between extended and normal viewable area. The label in draw
                        // shows the current mode.
                        game.borderVisibleFix = !game.borderVisibleFix;
                    }
                    else if (menuChoice == 1)
                    {
                        // Opens the selector only when no request is pending and the Guide is not
                        // already shown.
                        if (!Guide.IsVisible && !GameSaveRequested)
                        {
                            GameSaveRequested = true;
                            result = Guide.BeginShowStorageDeviceSelector(Minor.currentPlayer, null, null);
                        }
                    }
                    else if (menuChoice == 2)
                    {
                        game.setGameState(GameState.MainMenu);
                    }
                }
                if ( GameSaveRequested )
                {
                    // Checked each frame until the user finishes in the selector.
                    if (result.IsCompleted)
                    {
                        StorageDevice device = Guide.EndShowStorageDeviceSelector(result);
                       
                        // The game's device is replaced only by a connected device. A cancelled or
                        // disconnected selection keeps the previous one.
                        if (device != null)
                        {
                            if (device.IsConnected)
                            {
                                game.device = device;
                            }
                        }
                        // Cleared whether or not a device was chosen, so the entry can be used
                        // again.
                        GameSaveRequested = false;
                    }
                }
            }
        }
        void GetDevice(IAsyncResult result)
        {
            Guide.EndShowKeyboardInput(result);
        }
        /// <summary>
        /// Draws the title, the three entries 20 pixels apart from mid-screen down, and the control
        /// hints.
        /// </summary>
        public override void draw( SpriteBatch spriteBatch, GameTime gameTime )
        {
            Minor.menuTextColour.A = (byte)(255f * transition);
            Minor.menuTextSelectedColour.A = (byte)(255f * transition);
            
            Color colour = Minor.menuTextColour;
            float xOffset = 0;

            spriteBatch.Begin();
            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Options", new Vector2(game.getScreenWidth() / 2,0.1f * game.getScreenHeight()), Minor.menuTextColour);

            colour =Minor.menuTextColour;
            xOffset =0;
            // The selected entry uses the selected colour and is shifted 16 pixels right.
            if (menuChoice == 0)
            {
                colour = Minor.menuTextSelectedColour;
                xOffset = 16;
            }
            // The label names the mode currently in effect, not the one Enter would switch to.
            string border = "Extended viewable area";
            if (!game.borderVisibleFix)
            {
                border = "Normal viewable area";
            }
            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "" + border, new Vector2( game.getScreenWidth()/2+xOffset, game.getScreenHeight()/2), colour);
         


            colour =Minor.menuTextColour;
            xOffset =0;
            if (menuChoice == 1)
            {
                colour = Minor.menuTextSelectedColour;
                xOffset = 16;
            }
            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Change storage device", new Vector2( game.getScreenWidth()/2+xOffset, game.getScreenHeight()/2+20), colour);
           
            colour =Minor.menuTextColour;
            xOffset =0;
            if (menuChoice == 2)
            {
                colour = Minor.menuTextSelectedColour;
                xOffset = 16;
            }
            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Back", new Vector2( game.getScreenWidth()/2+xOffset, game.getScreenHeight()/2+40), colour);

            Minor.drawString(spriteBatch, 18, "{dup} and {ddown} Move", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.75f), Minor.menuTextColour);
            Minor.drawString(spriteBatch, 18, "{a} Change", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.8f), Minor.menuTextColour);
            Minor.drawString(spriteBatch, 18, "{b} Back", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.85f), Minor.menuTextColour);

            spriteBatch.End();
            // Resets the shared text colours to opaque after they were faded with transition.
            Minor.menuTextColour.A = 255;
            Minor.menuTextSelectedColour.A = 255;
        }
    }
}
