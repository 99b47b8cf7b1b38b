/*
 * Runs a horizontal inventory strip for choosing the item to equip. update turns arrow keys or the
 * left thumbstick into steps through the player's item list, wrapping at both ends. On confirm it
 * asks the player to equip the chosen item and returns to the game loop only if that succeeds.
 * Back, Escape or B leave without choosing. draw renders the running game first and slides a panel
 * in or out by the transition value. On it go a window of item boxes around the selection and a
 * text block built from the chosen item's name, half value, description and usage flags.
 */
using System;
using System.Collections.Generic;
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
    class InventoryMenu : MenuBase
    {
        /// <summary>
        /// Milliseconds during which confirm is ignored. It is set to 1000 after each confirm and
        /// counted down by frame time.
        /// </summary>
        int coolDownTime;

        public InventoryMenu(Minor game, GameState previousState) :
            base(game, GameState.InventoryMenu, previousState)
        {
            menuChoice = 0;
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);

            // Requests the state change, but the rest of update still runs in this frame.
            if (GamePad.GetState(Minor.currentPlayer).Buttons.Back == ButtonState.Pressed || game.keyEscapeHit)
            {
                game.setGameState(GameState.GameLoop);
            }

            GamePadState gamePadState = GamePad.GetState(Minor.currentPlayer);
            if (gamePadState.IsConnected)
            {
                // The stick accumulates into menuChange at 9 times its deflection per second, so a
                // fully held stick reaches one step after about 0.11 s. Deflection inside ±0.005
                // resets the accumulator, so each step needs a fresh push.
                if (gamePadState.ThumbSticks.Left.X > 0.005f)
                {
                    this.menuChange += deltaTime * 9 * gamePadState.ThumbSticks.Left.X;
                }
                else if (gamePadState.ThumbSticks.Left.X < -0.005f)
                {
                    this.menuChange += deltaTime * 9 * gamePadState.ThumbSticks.Left.X;
                }
                else
                {
                    this.menuChange = 0;
                }
            }
            
            // A left key or an accumulated -1 steps back, and stepping past the first item wraps
            // to the last.
            if (game.keyLeftHit || menuChange <= -1)
            {
                this.menuChoice -= 1;
                if (this.menuChoice < 0)
                {
                    this.menuChoice = game.player.getItems().Count - 1;
                }
                // Sound failures are swallowed so that missing audio cannot stop menu input.
                try
                {
                    Minor.clickSound.Play();
                }
                catch
                {
                }
            }

            if (game.keyRightHit || menuChange >= 1)
            {
                this.menuChoice += 1;
                if (this.menuChoice >= game.player.getItems().Count)
                {
                    this.menuChoice = 0;
                }
                try
                {
                    Minor.clickSound.Play();
                }
                catch
                {
                }
            }


            // Accumulated values past ±1 are dropped to zero after the step, so the next step
            // needs fresh stick travel.
            if (menuChange < -1)
            {
                menuChange = 0;
            }

            if (menuChange > 1)
            {
                menuChange = 0;
            }

            if (coolDownTime > 0)
            {
                // Converts seconds to whole milliseconds. A 0.0167 s frame subtracts 16, so the
                // 1000 ms cooldown lasts about 63 frames.
                coolDownTime -= (int)(deltaTime * 1000);
            }

            if (coolDownTime <= 0)
            {
                if (game.keyEnterHit || game.keyEnterHit)
                {
                    coolDownTime = 1000;

                    // The result of setCurrentItem decides the outcome: true leaves the menu with
                    // the equip sound, and false stays with the error sound. The cooldown is set
                    // in both cases.
                    if (game.player.setCurrentItem(menuChoice))
                    {
                        game.setGameState(GameState.GameLoop);
                        try
                        {
                            Minor.equipItemSound.Play();
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        try
                        {
                            Minor.errorSound.Play();
                        }
                        catch
                        {
                        }
                    }
                }
            }

            if (game.keyBHit)
            {
                game.setGameState(GameState.GameLoop);
            }
        }

        public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The offset is one full screen width at transition 0 and zero at 1; it comes from the
            // left while transitioning in and goes to the right while leaving. With a 1280 px
            // screen at transition 0.5 it is -640 coming in and 640 going out.
            float slide = -game.getScreenWidth() * (1 - transition);
            if (transitionIn == false)
            {
                slide = game.getScreenWidth() * (1 - transition);
            }

            game.drawGame(gameTime);
            // These text colours are static and shared, so their alpha follows the fade here and
            // is put back to 255 at the end of draw.
            Minor.menuTextColour.A = (byte)(255 * transition);
            Minor.menuTextSelectedColour.A = (byte)(255 * transition);
            Color color = Color.White;
            Color BackColor = Color.Gray;
            float width = 0.8f;
            float height = 0.8f;
            float top = 0.1f;
            float left = 0.1f;
            Rectangle rect = new Rectangle();
            float boxSize = 0.08f;
            // Ten boxes fit across for these fractions: 0.8 / 0.08.
            int itemBoxesAcross = (int)(width / boxSize);
            Rectangle viewBox = new Rectangle((int)(left * game.getScreenWidth()) + (int)slide, (int)(top * game.getScreenHeight()), (int)(width * game.getScreenWidth()), (int)(height * game.getScreenHeight()));

            spriteBatch.Begin();
            spriteBatch.Draw(game.menuTexture, viewBox, Minor.menuColour);


            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Inventory", new Vector2((int)(0.4f * game.getScreenWidth()) + slide, (int)(0.12f * game.getScreenHeight())), color);
            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "$" + game.player.getMoney().ToString(System.Globalization.CultureInfo.InvariantCulture), new Vector2((int)(0.1f * game.getScreenWidth()) + slide, (int)(0.13f * game.getScreenHeight())), color);
            List<Item> invent = game.player.getItems();
            rect.X = (int)(left * game.getScreenWidth()) + (int)slide;
            rect.Y = (int)(top * 2f * game.getScreenHeight());
            rect.Width = (int)(boxSize * game.getScreenWidth());
            // Height also uses the screen width, which keeps the boxes square.
            rect.Height = (int)(boxSize * game.getScreenWidth());
            // Walks a window of box positions around the selection. With ten boxes across and
            // menuChoice 5 it visits indices 1 to 9, so the selection lands in the fifth box. rect
            // advances even for indices outside the list, which keeps the selection at that same
            // position near either end.
            for (int i = menuChoice - itemBoxesAcross / 2 + 1; i < menuChoice + itemBoxesAcross / 2; i++)
            {
                if (i >= 0 && i < invent.Count)
                {
                    // Items that are not selected are drawn semi-transparent; the selected one is
                    // drawn opaque over a white backing box.
                    BackColor = new Color((byte)255, (byte)255, (byte)255, (byte)130);
                    if (i == menuChoice)
                    {
                        BackColor = new Color((byte)255, (byte)255, (byte)255, (byte)255);
                        spriteBatch.Draw(Minor.whiteTexture, rect, Color.White);
                    }
                    spriteBatch.Draw(invent[i].image, rect, BackColor);
                    // A count is drawn only for stacks bigger than one.
                    if (invent[i].count > 1)
                    {
                        string number = invent[i].count.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], number, new Vector2(rect.X, rect.Y), color);
                    }
                }
               rect.X = rect.X + rect.Width; 
            }
            string description = invent[menuChoice].name + "\n";
            if (invent[menuChoice].value > 0)
            {
                // The shown value is half the item value, by integer division, so a value of 15
                // shows as $7.
                int price = invent[menuChoice].value / 2;
                description += "Value: $" + price.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\n";
            }
            description += invent[menuChoice].description + "\n";
            description += "\n";
            // ItemUse is tested as bit flags: any set bit in the AND result means the flag is
            // present.
            int usage = (int)invent[menuChoice].usage & (int)ItemUse.Usable;
            if (usage > 0)
            {
                description += "Can be equipped.\n";
            }
            usage = (int)invent[menuChoice].usage & (int)ItemUse.Usable;
            usage = (int)invent[menuChoice].usage & (int)ItemUse.Buildable;
            usage = (int)invent[menuChoice].usage & (int)ItemUse.Sellable;
            if (usage > 0)
            {
                description += "Can be sold at the store.\n";
            }
            // The text block starts one hundredth of the screen width below the item strip.
            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], description, new Vector2((left + 0.01f) * game.getScreenWidth() + slide, rect.Y + rect.Height + 0.01f * game.getScreenWidth()), color);

            Minor.drawString(spriteBatch, 18, "{dleft} {dright} Move", new Vector2(game.getScreenWidth() * 0.4f + slide, game.getScreenHeight() * 0.8f), Color.White);
            Minor.drawString(spriteBatch, 18, "{a} Select", new Vector2(game.getScreenWidth() * 0.1f + slide, game.getScreenHeight() * 0.85f), Color.White);
            Minor.drawString(spriteBatch, 18, "{b} Exit", new Vector2(game.getScreenWidth() * 0.78f + slide, game.getScreenHeight() * 0.85f), Color.White);

            spriteBatch.End();

            Minor.menuTextColour.A = 255;
            Minor.menuTextSelectedColour.A = 255;
        }
    }
}
