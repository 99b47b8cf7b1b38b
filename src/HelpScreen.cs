/*
 * Shows a paged help overlay on top of the game scene. update moves screenNumber through pages 1
 * to 15 from Enter and B input. draw picks the body text for the current page and renders it in a
 * panel with button hints. Advancing with Enter is throttled by a 500 cooldown held in
 * coolDownTime, which draw also reads to dim the Next hint. Stepping past either end of the page
 * range, or pressing Escape, Start or the pad's Back button, switches the game to the main menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Miner
{
	/// <summary>
	/// The in game help screen.
	/// </summary>
	class HelpScreen : MenuBase
	{
		/// <summary>
		/// Time left before another Enter press may advance the page; set to 500 on each advance
		/// and counted down by update in thousandths of deltaTime.
		/// </summary>
		private int coolDownTime;
		/// <summary>
		/// Current help page, counted from 1; draw has text for pages 1 to 15 only.
		/// </summary>
		private int screenNumber;
		/// <summary>
		/// One past the last page: advancing onto this value leaves the help screen instead of
		/// drawing a page.
		/// </summary>
		private int screenCount = 16;
		
		/// <summary>
		/// Starts on page 1 with the cooldown cleared, so the first Enter press is accepted at
		/// once.
		/// </summary>
		public HelpScreen(Minor game, GameState previousState) : base(game, GameState.HelpScreen, previousState)
		{
            coolDownTime = 0;
            screenNumber = 1;
			menuChoice = 0;
		}
		
		public int getScreenNumber()
		{
			return screenNumber;
		}
		
		/// <summary>
		/// No range check is made. A value outside 1 to 15 draws only the panel and hints, and
		/// update treats 16 or more as past the end, so B is ignored there.
		/// </summary>
		public void setScreenNumber(int screenNumber)
		{
			this.screenNumber = screenNumber;
		}
		
		/// <summary>
		/// Update the screen.
		/// </summary>
		/// <param name="deltaTime">The elapsed time since the last update.</param>
		public override void update(float deltaTime)
		{
			base.update(deltaTime);
			
			// Escape and the pad's Back button both leave. The pad is read directly with
			// GamePad.GetState, so this fires on every update the button is down, not only when it
			// is first pressed.
			if (game.keyEscapeHit)
			{
				game.setGameState(GameState.MainMenu);
			}
			
			if (GamePad.GetState(Minor.currentPlayer).Buttons.Back == ButtonState.Pressed)
			{
				game.setGameState(GameState.MainMenu);
			}
			
			if (coolDownTime > 0)
			{
				// deltaTime is scaled by 1000 and truncated, so an update of 0.0166 removes 16,
				// and the 500 cooldown runs out on the 32nd such update.
				coolDownTime -= (int)(deltaTime * 1000);
			}
			
			// An accepted press restarts the cooldown, so a held or repeated Enter advances at
			// most one page per cooldown period. From page 15 the step reaches 16 and the game
			// returns to the main menu. setGameState does not end this method, so the checks below
			// still run in the same update.
			if (coolDownTime <= 0 && game.keyEnterHit)
			{
				coolDownTime = 500;
				screenNumber++;
				
				if (screenNumber >= screenCount)
				{
					game.setGameState(GameState.MainMenu);
				}
			}
			
			// Start skips the rest of the help from any page.
			if (game.keyStartHit)
			{
				game.setGameState(GameState.MainMenu);
			}
			
			// B has no cooldown and steps back one page. The guard stops it acting in an update
			// where Enter has just pushed the page to 16, so Enter plus B on page 15 still exits
			// rather than returning to 15. On other pages, Enter plus B in one update leaves the
			// page unchanged.
			if (screenNumber < screenCount)
			{
				if (game.keyBHit)
				{
					screenNumber--;
					
					// From page 1, B gives 0 and leaves to the main menu.
					if (screenNumber < 1)
					{
						game.setGameState(GameState.MainMenu);
					}
				}
			}
		}
		
		/// <summary>
		/// Draw the help screen to the Graphics object.
		/// </summary>
		/// <param name="spriteBatch">The Graphics object to draw the screen to.</param>
		/// <param name="gameTime">The GameTime object.</param>
		public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
		{
			// Cached screen size used for the centred message and hint positions; the panel
			// rectangle below queries the size again.
			int screenWidth = game.getScreenWidth();
			int screenHeight = game.getScreenHeight();
			
			// Fades the shared static menu colours by transition for this draw; a transition of
			// 0.5 gives alpha 127 after truncation.
			Minor.menuTextColour.A = (byte)(255f * transition);
			Minor.menuTextSelectedColour.A = (byte)(255f * transition);
			
			// The game scene is drawn first so the panel and text land on top of it.
			game.drawGame(gameTime);
			
			Color textColour = Color.White;
			float textAreaWidthScreenRatio = 0.8f;
			float textAreaHeightScreenRatio = 0.8f;
			float areaStartPosYScreenRatio = 0.1f;
			float areaStartPosXScreenRatio = 0.1f;
			// The panel covers the middle 80% of the screen with 10% margins: at 1280 by 720 it
			// starts at x 128, y 72 and is 1024 wide and 576 high.
			Rectangle textArea = new Rectangle((int)(areaStartPosXScreenRatio * game.getScreenWidth()), (int)(areaStartPosYScreenRatio * game.getScreenHeight()), (int)(textAreaWidthScreenRatio * game.getScreenWidth()), (int)(textAreaHeightScreenRatio * game.getScreenHeight()));

			spriteBatch.Begin();
			// The panel texture is stretched over textArea and tinted with Minor.menuColour.
			spriteBatch.Draw(game.menuTexture, textArea, Minor.menuColour);
			
			spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "", new Vector2((int)(0.4f * game.getScreenWidth()), (int)(0.12f * game.getScreenHeight())), textColour);

			// Stays empty when screenNumber has no page text, which skips the centred message
			// block below.
			string messageString = "";

			// Each branch picks one page's body text. Only page 1 draws a heading, placed just
			// inside the panel's top-left corner at 11% width and 12% height. Brace tokens such as
			// {sl} and {x} stay in the text as written and are passed to Minor.drawString with it.
			if (screenNumber == 1)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "Controls", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "{sl} Movement\n\n{a} Jump\n\n{x} Dig dirt\n\n{b} Use item\n\n{y} Show inventory\n";
			}
			else if (screenNumber == 2)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "This is the shop.\n\n{x} to enter.\n\nResources you have mined can be sold here.\n\nItems can also be bought to help you mine.\n";
			}
			else if (screenNumber == 3)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "Save your game by pressing {x} on your tent.\n";
			}
			else if (screenNumber == 4)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "The grass above ground cannot be dug.\n";
			}
			else if (screenNumber == 5)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "Make sure that you keep your lantern's \nkerosene from running low.\n\nDigging in the dark can be dangerous,\nand it's hard to see what to dig.\n";
			}
			else if (screenNumber == 6)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "This is the mine entrance.\n\nTo dig, move the {sl} in the direction you wish \nto dig and press {x}.\n";
			}
			else if (screenNumber == 7)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "Remember, it pays to think about getting\nout of the mine before you dig too deep.\n\n\nYou can climb on to ledges by moving\nthe {sl} to the top left or top right.\n\n\nIf you do get stuck in the mine press{tl} and {tr} \ntogether.\n";
			}
			else if (screenNumber == 8)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "Be careful when digging out large open areas.\nIf an area is dug out too much in one place,\nthen it can cave in, filling with dirt.\nBefore there is a cave in, there are warning\ntremors.\n";
			}
			else if (screenNumber == 9)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "The drill allows for continuous digging.\nIn order for the drill to operate,\nit must have fuel in its tank,\nso be sure to buy some.\n";
			}
			else if (screenNumber == 10)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "The pick allows you to dig any soft dirt\nand resources such as ore.\nUse the {sl} to choose the direction to dig in,\nthen {x} to dig.\n\nRemember: You can only jump so high, so a\nladder is useful.\n";
			}
			else if (screenNumber == 11)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "The ladder is an item that can be\nbuilt inside your mine.\n\nYou can tell whether you will be able to build your\nladder by the red or green indicator shown.\n\nYou cannot jump while on a ladder.\n";
			}
			else if (screenNumber == 12)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "The elevator can be built inside your mine.\nOnce built, it will dig down until it\nreaches its length limit.\nWhen you are on the elevator its platform can be\n moved using {sr}.\n\nWhen you are not on the elevator's platform\na platform will appear at the top of the lift\nfor you to stand on while you wait.\n";
			}
			else if (screenNumber == 13)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "The Grab hook can be used in the mine to\nmove upwards.\nThe chain will shoot up from the player\nuntil the roof is hit.\nWhen the grab hook is attatched to the roof,\nit will drag you up.\n";
			}
			else if (screenNumber == 14)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "When all the pieces of a blueprint have been found,\nthe shop is able to build new advances in\nequipment to sell to you.\nBlueprint pieces can be found in the mine.\nThey are surrounded by glow of light.\n";
			}
			else if (screenNumber == 15)
			{
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], "", new Vector2(((areaStartPosXScreenRatio + 0.01f) * game.getScreenWidth()), (0.12f * game.getScreenHeight())), textColour);
				messageString = "Boulders found under ground will fall when\nthere is nothing underneath to support them.\nBe carefull when digging around them.\n";
			}
			
			if (messageString.Length > 0)
			{
				// The block is centred horizontally and centred vertically on 45% of the screen
				// height: for a height of 720 and a message 200 high, the top is 324 minus 100,
				// giving 224.
				Vector2 messageSize = Minor.stringMeasure(16, messageString);
				Minor.drawString(spriteBatch, 16, messageString, new Vector2((screenWidth - messageSize.X) * 0.5f, (screenHeight * 0.45f) - (messageSize.Y * 0.5f)), textColour);
			}
			
			// The Skip hint matches the Start input handled in update.
			Minor.drawString(spriteBatch, 18, "{start} Skip", new Vector2(screenWidth * 0.43f, screenHeight * 0.85f), Color.White);

			byte buttonOpacity = 255;
			
			// Next is drawn at half opacity while the Enter cooldown runs, which is exactly when
			// update ignores Enter.
			if (coolDownTime > 0)
			{
				buttonOpacity = 128;
			}

			Minor.drawString(spriteBatch, 18, "{a} Next", new Vector2(screenWidth * 0.78f, screenHeight * 0.85f), new Color(255, 255, 255, buttonOpacity));
			// Back stays fully opaque because B has no cooldown.
			Minor.drawString(spriteBatch, 18, "{b} Back", new Vector2(screenWidth * 0.1f, screenHeight * 0.85f), new Color(255, 255, 255, 255));
			
			spriteBatch.End();
			
			// Restores full alpha because these colour fields are static and are also set and read
			// by the other menu screens' draws.
			Minor.menuTextColour.A = 255;
			Minor.menuTextSelectedColour.A = 255;
		}
	}
}
