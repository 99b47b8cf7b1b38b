/*
 * Draws tutorial pages as a panel over the running game and moves between them on key and gamepad
 * input. update changes screenNumber and the game state, and draw reads screenNumber and
 * coolDownTime to choose the page text and how the prompts look. Pages 0 to 7 form a linear
 * sequence stepped with Enter and B. Higher pages are reached only through setScreenNumber, since
 * update never moves the number past 7 by itself, and from those pages Enter goes back to the
 * game. draw fades the shared menu text colours with the base class transition value and sets them
 * back to full alpha before it returns.
 */
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Miner
{
    /// <summary>
    /// The screen that displays the tutorial pages
    /// </summary>
    class TutorialScreen : MenuBase
    {
        /// <summary>
        /// Milliseconds left before Enter can advance again, so one long press cannot skip several
        /// pages; 0 or less means Enter is accepted.
        /// </summary>
        private int coolDownTime;

        /// <summary>
        /// Index of the page shown; draw has text for 0 to 22, and any other value draws only the
        /// panel and prompts.
        /// </summary>
        private int screenNumber;

        /// <summary>
        /// Length of the linear sequence, so pages 0 to 7; it also limits the B key, which only
        /// works below this value.
        /// </summary>
        private int screenCount = 8;

        /// <summary>
        /// Starts on the first page with no cooldown, so the first Enter is accepted at once.
        /// </summary>
        public TutorialScreen(Minor game, GameState previousState) : base(game, GameState.TutorialScreen, previousState)
        {
            coolDownTime = 0;
            screenNumber = 0;
            this.menuChoice = 0;
        }

        public int getScreenNumber()
        {
            return screenNumber;
        }

        /// <summary>
        /// No range check is made; a value of 8 or more selects a single page that Enter or Start
        /// closes, and B does nothing there.
        /// </summary>
        public void setScreenNumber(int screenNumber)
        {
            this.screenNumber = screenNumber;
        }
 
        public override void update(float deltaTime)
        {
            // The base update runs first, before this screen's own keys are handled.
            base.update(deltaTime);

            if (game.keyEscapeHit)
            {
                game.setGameState(GameState.GameLoop);
            }

            // The gamepad Back button goes to the main menu, while Escape above goes back to the
            // game.
            if (GamePad.GetState(Minor.currentPlayer).Buttons.Back == ButtonState.Pressed)
            {
                game.setGameState(GameState.MainMenu);
            }
         
            if (coolDownTime > 0)
            {
                // deltaTime is scaled by 1000 and truncated to an int, which puts it in the same
                // units as the 500 set below; at deltaTime 0.016 each frame takes 16 off, so the
                // cooldown ends after about 32 frames.
                coolDownTime -= (int)(deltaTime * 1000);
            }
          
            // Enter only counts once the cooldown has run out, and each accepted press starts it
            // again.
            if (coolDownTime <= 0 && game.keyEnterHit)
            {
                this.coolDownTime = 500;
                screenNumber++;
                // Going past the last page closes the tutorial. From page 7 the number becomes 8,
                // is put back to 7, and the game resumes. From a page set directly, such as 15, it
                // becomes 16, is put back to 15, and the game also resumes.
                if (screenNumber >= screenCount)
                {
                    // Taking the number back keeps it on the page that was shown, so a later draw
                    // still finds valid text.
                    screenNumber--;
                    game.setGameState(GameState.GameLoop);
                }
            }
          
            // Start skips the rest of the tutorial at once and ignores the cooldown.
            if (game.keyStartHit)
            {
                game.setGameState(GameState.GameLoop);
            }
          
            // B only steps back inside the linear sequence (below 8), which matches draw showing
            // the Back prompt only on pages 0 to 7.
            if (screenNumber < screenCount && game.keyBHit)
            {
                screenNumber--;
                // Stepping back from page 0 gives -1. The number is put back to 0 and the main
                // menu is opened instead.
                if (screenNumber < 0)
                {
                    screenNumber++;
                    game.setGameState(GameState.MainMenu);
                }
            }
        }

        public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            //Variable initialisation
            float t = transition;

            // Both shared menu colours take the transition value as alpha, so t of 0.5 gives 127;
            // they are set back to 255 at the end of draw.
            Minor.menuTextColour.A = (byte)(255 * t);
            Minor.menuTextSelectedColour.A = (byte)(255 * t);

            // The game scene is drawn first, so the panel and text appear over it.
            game.drawGame(gameTime);

            Color textColour = Color.White;

            //Relative positioning on screen
            float menuWidth = 0.8f;
            // The panel covers 80% of each screen dimension, offset by 10%; at 1280 by 720 the
            // rectangle is (128, 72, 1024, 576).
            float menuHeight = 0.8f;
            float menuYPosition = 0.1f;
            float menuXPosition = 0.1f;

            //Setting up display rectangles
            Rectangle menuRect = new Rectangle((int)(menuXPosition * game.getScreenWidth()), (int)(menuYPosition * game.getScreenHeight()), (int)(menuWidth * game.getScreenWidth()), (int)(menuHeight * game.getScreenHeight()));

            // Begin is called here, after drawGame, and is paired with the End at the bottom of
            // this method.
            spriteBatch.Begin();
            spriteBatch.Draw(game.menuTexture,
                    menuRect,
                Minor.menuColour);

            // Draws an empty string at the title position, so nothing shows here; the real heading
            // for page 1 is drawn in its own branch.
            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)],
                    "",
                    new Vector2((int)(0.4f * game.getScreenWidth()), (int)(0.12f * game.getScreenHeight())),
                    textColour);
            // Each branch below fills text for one page number, and the text is drawn centred
            // after the chain; tokens in braces are passed unchanged to Minor.drawString.
            string text = "";
            if (screenNumber == 0)
            {
                text += "Welcome to Miner: Dig Deep.\n";
            }
            else if (screenNumber == 1)
            {
                // Page 1 is the only page with a heading; the other branches draw an empty string
                // at the same spot.
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "Controls", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "\n{sl} Movement\n\n{a} Jump\n\n{x} Dig dirt\n\n{b} Use item\n\n{y} Show inventory";
            }
            else if (screenNumber == 2)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "This is the shop.\n\n{x} to enter.\n\nResources you have mined can be sold here.\n\nItems can also be bought to help you mine.\n";
            }
            else if (screenNumber == 3)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "Save your game by pressing {x} on your tent.\n";
            }
            else if (screenNumber == 4)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "The grass you are standing on cannot be dug.\n";
            }
            else if (screenNumber == 5)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "Make sure that you keep your lantern's \nkerosene from running low.\n\nDigging in the dark can be dangerous,\nand it's hard to see what to dig.\n";
            }
            else if (screenNumber == 6)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "This is the mine entrance.\n\nTo dig, move the {sl} in the direction you wish \nto dig and press {x}.\n";
            }
            else if (screenNumber == 7)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "Remember, it pays to think about getting\nout of the mine before you dig too deep.\n\n\nYou can climb on to ledges by moving\nthe {sl} to the top left or top right.\n\n\nIf you do get stuck in the mine press{tl} and {tr} \ntogether.\n";
            }
            else if (screenNumber == 8)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "The drill allows for continuous digging.\nIn order for the drill to operate,\nit must have fuel in its tank,\nso be sure to buy some.\n";
            }
            else if (screenNumber == 9)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "The pick allows you to dig any soft dirt\nand resources such as ore.\nUse the {sl} to choose the direction to dig in,\nthen {x} to dig.\n\nRemember: You can only jump so high, so a\nladder is useful.\n";
            }
            else if (screenNumber == 10)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "The ladder is an item that can be\nbuilt inside your mine.\n\nYou can tell whether you will be able to build your\nladder by the red or green indicator shown.\n\nYou cannot jump while on a ladder.\n";
            }
            else if (screenNumber == 11)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "The elevator can be built inside your mine.\nOnce built, it will dig down until it\nreaches its length limit.\nWhen you are on the elevator its platform can be\n moved using {sr}.\n\nWhen you are not on the elevator's platform\na platform will appear at the top of the lift\nfor you to stand on while you wait.\n";
            }
            else if (screenNumber == 12)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "The Grabhook can be used in the mine to\nmove upwards.\nThe chain will shoot up from the player\nuntil the roof is hit.\nWhen the grabhook is attatched to the roof,\nit will drag you up.\n";
            }
            else if (screenNumber == 13)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "Teleporter.";
            }
            else if (screenNumber == 14)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "You have found part of a blueprint for an\nadvanced new tool.\nIf you can find the other four pieces,\nthe shop will be able to sell you the tool\nthat the blueprints describe.\n";
            }
            else if (screenNumber == 15)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                // The pick axe names come from Item objects, so the message matches the item data.
                // The check below treats any getItem result other than -1 as the player already
                // holding the medium pick axe, which selects the text saying the large one is
                // already for sale.
                Item item = new Item(Items.PickAxeMedium);
                Item item2 = new Item(Items.PickAxeLarge);
                if (game.player.getItem(Items.PickAxeMedium) != -1)
                {
                    text += "You have all the pieces of the blueprint!\n\nThe " + item2.name + " is now available in the shop,\nand is needed to get through the ice barrier\nin the mine.\n";
                }
                else
                {
                    text += "You have all the pieces of the blueprint!\n\nWhen you purchase a " + item.name + " then\nthe " + item2.name + " will be available in the shop.\nThis new pick axe is required to break through\nthe ice barrier in the mine.\n";
                }
            }
            else if (screenNumber == 16)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                // The same two cases as page 15, but for the drill pair: owning the medium drill
                // means the fast drill is already for sale.
                Item item = new Item(Items.DrillMedium);
                Item item2 = new Item(Items.DrillFast);
                if (game.player.getItem(Items.DrillMedium) != -1)
                {
                    text += "You have all the pieces of the blueprint!\n\nThe " + item2.name + " is now available in the shop,\nand is needed to get through the ice barrier\nin the mine.\n";
                }
                else
                {
                    text += "You have all the pieces of the blueprint!\n\nWhen you purchase a " + item.name + " then\nthe " + item2.name + " will be available in the shop.\nThis new drill is required to break through\nthe ice barrier in the mine.\n";
                }
            }
            else if (screenNumber == 17)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                // Holding the large pick axe chooses the message that the barrier can already be
                // dug.
                if (game.player.getItem(Items.PickAxeLarge) != -1)
                {
                    text += "This ice barrier can be dug by your pick.\n";
                }
                else
                {
                    text += "This ice barrier can only be dug by a pick\nmade of a certain metal.\nTo get this pick and go deeper in the mine,\nfind the pieces of the blueprints in the mine.\n";
                }
            }
            else if (screenNumber == 18)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "Warning: Move carefully.\n\nYou are approaching an area that has large\npits that you could fall in.\n\nThey are not clearly visible and are only\nrevealed by lantern light.\n";
            }
            else if (screenNumber == 19)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                // The player's x is compared with the middle of the world in pixels, which is half
                // the width in tiles times the tile size. For example, with worldWidth 100 and
                // tileSize 32 the middle is 1600, and a player at x 2000 is told to go left.
                if (game.player.position.X > Minor.worldWidth / 2 * World.tileSize)
                {
                    text += "At your current depth, there is a\nteleportation device.\nIf you travel to the left you should\nfind it.\n";
                }
                else
                {
                    text += "At your current depth, there is a\nteleportation device.\nIf you travel to the right you should\nfind it.\n";
                }
            }
            else if (screenNumber == 20)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "You can no longer build elevators after this\ndepth as the dirt down here is too hard for\nthem to operate.\n";
            }
            else if (screenNumber == 21)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                // Any one of the four drills listed counts as being able to dig this barrier.
                if (game.player.getItem(Items.DrillFast) != -1 || game.player.getItem(Items.DrillColossal) != -1 || game.player.getItem(Items.DrillGigantic) != -1 || game.player.getItem(Items.DrillLaser) != -1)
                {
                    text += "This ice barrier can be dug with your drill.\n";
                }
                else
                {
                    text += "This ice barrier can only be dug by a\ndrill made of titanium.\n\n\nTo get this drill and go deeper in the mine,\nfind the pieces of the blueprint in the mine.\n";
                }
            }
            else if (screenNumber == 22)
            {
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)],
            "", new Vector2((menuXPosition + 0.01f) * game.getScreenWidth(), 0.12f * game.getScreenHeight()), textColour);
                text += "Remember, if you get stuck in the mine press\n{tl} and {tr} together.\n";
            }
            // Pages with no text, outside 0 to 22, skip the measuring and drawing.
            if (text.Length > 0)
            {
                // The text is centred horizontally and its middle placed at 45% of the screen
                // height. A block 600 by 200 on a 1280 by 720 screen is drawn at (340, 224).
                Vector2 textSize = Minor.stringMeasure(16, text);
                Minor.drawString(spriteBatch, 16, text,
                   new Vector2((game.getScreenWidth() - textSize.X) * 0.5f, game.getScreenHeight() * 0.45f - textSize.Y * 0.5f), textColour);
            }
            // Skip is offered only in the linear sequence; on single pages, Enter already returns
            // to the game.
            if (screenNumber <= 7)
            {
                Minor.drawString(spriteBatch, 18, "{start} Skip", new Vector2(game.getScreenWidth() * 0.43f, game.getScreenHeight() * 0.85f), Color.White);
            }
            // The Next prompt is drawn at half alpha while the cooldown runs, showing that Enter
            // is ignored for now.
            byte buttonNextAlpha = 255;
            if (coolDownTime > 0)
            {
                buttonNextAlpha = 128;
            }
            Minor.drawString(spriteBatch, 18, "{a} Next", new Vector2(game.getScreenWidth() * 0.78f, game.getScreenHeight() * 0.85f), new Color(255, 255, 255, buttonNextAlpha));
            // Back is shown under the same condition that lets B work in update.
            if (screenNumber <= 7)
            {
                Minor.drawString(spriteBatch, 18, "{b} Back", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.85f), new Color(255, 255, 255, 255));
            }
            spriteBatch.End();
            // The shared colours are set back to full alpha so that other screens using them are
            // not left faded.
            Minor.menuTextColour.A = 255;
            Minor.menuTextSelectedColour.A = 255;
        }
    }
}
