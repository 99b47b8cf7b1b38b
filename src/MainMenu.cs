/*
 * Runs the main menu. update reads keyboard, pad and thumbstick input to move menuChoice through
 * items 0 to 7 and to act on a selection. draw renders the list with the current choice
 * highlighted and indented. Item 0, Continue, is only selectable while a game is running, and item
 * 6, Unlock game, only exists in trial mode, so update skips and draw hides them under those same
 * conditions. Two flags, askPurchase and askUpSell, replace the list with a purchase prompt whose
 * input and drawing take over until it is dismissed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace Miner
{
	/// <summary>
	/// The game's main menu screen
	/// </summary>
	public class MainMenu : MenuBase
	{
		/// <summary>
		/// Set when Load is chosen in trial mode; shows the purchase prompt, which B, Back or
		/// Escape dismisses.
		/// </summary>
		private bool askPurchase;
		/// <summary>
		/// Set when Exit is chosen in trial mode with no game running. In this prompt B, Back or
		/// Escape quits the game and Y returns to the menu.
		/// </summary>
		private bool askUpSell;
		/// <summary>
		/// True only if the intro music was playing when this menu was built; update then keeps it
		/// looping while the menu transitions in.
		/// </summary>
		private bool splashScreenMusic;
		
		public MainMenu(Minor game, GameState previousState) : base(game, GameState.MainMenu, previousState)
		{
			askPurchase = false;
			askUpSell = false;
			splashScreenMusic = false;
			
			if (game.introMusicInstance != null)
			{
				if (game.introMusicInstance.State == SoundState.Playing)
				{
					splashScreenMusic = true;
				}
			}
			
			menuChoice = 0;
			
			// Continue is hidden without a running game, so the default choice moves to New game.
			if (!game.isGameRunning())
			{
				menuChoice = 1;
			}
		}
		
		public override void update(float deltaTime)
		{
			base.update(deltaTime);
			
			// Only acts while the game owns the media player, so music the user is already playing
			// is not overridden. The intro is restarted with looping on if its instance is missing
			// or has stopped.
			if (splashScreenMusic && transitionIn)
			{
				if (MediaPlayer.GameHasControl)
				{
					if (game.introMusicInstance == null)
					{
						try
						{
							// Audio failures are swallowed so the menu keeps running without
							// sound.
							game.introMusicInstance = game.introMusic.Play(1.0f, 0.0f, 0.0f, true);
						}
						catch
						{
						}
					}
					else
					{
						if (game.introMusicInstance.State == SoundState.Stopped)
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
			}
			
			// No menu input is processed while the system Guide overlay is shown.
			if (!Guide.IsVisible)
			{
				if (askPurchase)
				{
					if (game.keyBackHit || game.keyEscapeHit || game.keyBHit)
					{
						askPurchase = false;
					}
					
					// Enter closes the prompt and calls Minor.purchaseGameScreen.
					if (game.keyEnterHit)
					{
						askPurchase = false;
						Minor.purchaseGameScreen();
					}
				}
				else if (askUpSell)
				{
					if (game.keyBackHit || game.keyEscapeHit || game.keyBHit)
					{
						game.setGameState(GameState.ExitGame);
					}
					
					if (game.keyYHit)
					{
						askUpSell = false;
					}
					
					if (game.keyEnterHit)
					{
						askUpSell = false;
						Minor.purchaseGameScreen();
					}
				}
				else if (!askPurchase && !askUpSell)
				{
					// In the plain menu, back inputs resume a running game; with no game running
					// they do nothing.
					if (game.keyBackHit || game.keyEscapeHit || game.keyBHit)
					{
						if (game.isGameRunning())
						{
							game.setGameState(GameState.GameLoop);
						}
					}
					
					GamePadState state = GamePad.GetState(Minor.currentPlayer);

					// The left stick's Y value builds up menuChange over time, and a dead zone of
					// 0.01 resets it. At full tilt and 0.016 per update it grows by 0.16, reaching
					// 1.12 on the seventh update and stepping one item. Positive Y steps up the
					// list and negative Y steps down.
					if (state.IsConnected)
					{
						if (state.ThumbSticks.Left.Y > 0.01f)
						{
							menuChange = menuChange + (deltaTime * 10f * state.ThumbSticks.Left.Y);
						}
						else if (state.ThumbSticks.Left.Y < -0.01f)
						{
							menuChange = menuChange + (deltaTime * 10f * state.ThumbSticks.Left.Y);
						}
						else
						{
							menuChange = 0f;
						}
					}

					// Moving up skips item 6 outside trial mode and stops at 0; the click only
					// plays when the choice was not clamped.
					if (game.keyUpHit || menuChange >= 1.0f)
					{
						menuChoice--;
						
						if (!Guide.IsTrialMode && menuChoice == 6)
						{
							menuChoice--;
						}
						
						if (menuChoice < 0)
						{
							menuChoice = 0;
						}
						else
						{
							try
							{
								Minor.clickSound.Play();
							}
							catch
							{
							}
						}
					}
					
					// Sits between the up and down handling, so an up press from New game with no
					// running game lands back on 1.
					if (!game.isGameRunning() && menuChoice == 0)
					{
						menuChoice = 1;
					}
					
					// Moving down mirrors this, skipping 6 outside trial mode and stopping at 7.
					if (game.keyDownHit || menuChange <= -1.0f)
					{
						menuChoice++;
						
						if (!Guide.IsTrialMode && menuChoice == 6)
						{
							menuChoice++;
						}

						if (menuChoice > 7)
						{
							menuChoice = 7;
						}
						else
						{
							try
							{
								Minor.clickSound.Play();
							}
							catch
							{
							}
						}
					}
					
					// Once menuChange passes a threshold it is cleared, so a held stick must build
					// up again before the next step and the list repeats at a steady rate.
					if (menuChange < -1.0f)
					{
						menuChange = 0f;
					}
					
					if (menuChange > 1.0f)
					{
						menuChange = 0f;
					}
					
					// Catches any path that leaves menuChoice on 6 outside trial mode and moves it
					// to Credits.
					if (menuChoice == 6 && !Guide.IsTrialMode)
					{
						menuChoice--;
					}
					
					// Choice numbers: 0 Continue, 1 New game, 2 Load, 3 Help, 4 Options, 5
					// Credits, 6 Unlock game, 7 Exit or End Current Game. draw uses the same
					// numbering.
					if (game.keyEnterHit || game.keyStartHit)
					{
						if (menuChoice == 0 && game.isGameRunning())
						{
							game.setGameState(GameState.GameLoop);
						}
						
						// A new game starts at tutorial screen 1, and any playing intro music is
						// stopped.
						if (menuChoice == 1)
						{
							game.newGame();
							game.setGameState(GameState.TutorialScreen);
							game.tutorialScreen = 1;
							
							if (game.introMusicInstance != null)
							{
								game.introMusicInstance.Stop();
							}
						}
						else if (menuChoice == 2)
						{
							// In trial mode Load shows the purchase prompt instead of the load
							// menu.
							if (!Guide.IsTrialMode)
							{
								game.setGameState(GameState.LoadMenu);
							}
							else
							{
								askPurchase = true;
							}
						}
						else if (menuChoice == 3)
						{
							game.setGameState(GameState.HelpScreen);
						}
						else if (menuChoice == 4)
						{
							game.setGameState(GameState.OptionsMenu);
						}
						else if (menuChoice == 5)
						{
							game.setGameState(GameState.Credits);
						}
						else if (menuChoice == 6)
						{
							if (Guide.IsTrialMode)
							{
								Minor.purchaseGameScreen();
							}
							else
							{
								menuChoice--;
							}
						}
						else if (menuChoice == 7)
						{
							// With a game running this ends it through shutDownGame. Otherwise
							// trial mode shows the upsell prompt first, and the full version exits
							// directly.
							if (game.isGameRunning())
							{
								game.shutDownGame();
							}
							else
							{
								if (Guide.IsTrialMode)
								{
									askUpSell = true;
								}
								else
								{
									game.setGameState(GameState.ExitGame);
								}
							}
						}
							
						// A click sounds for every Enter or Start press in the plain menu,
						// whichever item was chosen.
						try
						{
							Minor.clickSound.Play();
						}
						catch
						{
						}
					}
				}
			}
		}
		
		public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
		{
			// Fades the shared static menu colours by transition; both are set back to 255 at the
			// end of draw.
			Minor.menuTextColour.A = (byte)(255f * transition);
			Minor.menuTextSelectedColour.A = (byte)(255f * transition);
			
			Color textColour = Minor.menuTextColour;
			float xOffset = 0;
			float yOffset = 0;
			
			spriteBatch.Begin();
			
			// The title starts 96 scaled pixels left of centre at 10% height, so its offset tracks
			// Minor.screenScale.
			spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Miner: Dig Deep", new Vector2((game.getScreenWidth()/2) - (96f * Minor.screenScale), (game.getScreenHeight() * 0.1f)), Minor.menuTextColour);
			
			// The two prompts replace the menu list; their button hints match the keys update
			// accepts in each prompt.
			if (askPurchase)
			{
				game.drawMessage(spriteBatch, new Vector2(3f, 1f), "", 1f);
				Minor.drawString(spriteBatch, 18, "In the full version...\n\n- Discover what lies in the mines depths\n- No time restrictions\n- Greater treasures\n- All equipment tiers available\n- Save your game's progress\n\n", new Vector2(game.getScreenWidth() * 0.15f, game.getScreenHeight() * 0.24f), Color.White);
				Minor.drawString(spriteBatch, 18, "{b} Back", new Vector2(game.getScreenWidth() * 0.10f, game.getScreenHeight() * 0.80f), Color.White);
				Minor.drawString(spriteBatch, 18, "{a} Purchase", new Vector2(game.getScreenWidth() * 0.10f, game.getScreenHeight() * 0.85f), Color.White);
			}
			else if (askUpSell)
			{
				game.drawMessage(spriteBatch, new Vector2(3f, 1f), "", 1f);
				Minor.drawString(spriteBatch, 18, "In the full version...\n\n- Discover what lies in the mines depths\n- No time restrictions\n- Greater treasures\n- All equipment tiers available\n- Save your game's progress\n\n", new Vector2(game.getScreenWidth() * 0.15f, game.getScreenHeight() * 0.24f), Color.White);
				Minor.drawString(spriteBatch, 18, "{y} Back", new Vector2(game.getScreenWidth() * 0.10f, game.getScreenHeight() * 0.75f), Color.White);
				Minor.drawString(spriteBatch, 18, "{b} Exit", new Vector2(game.getScreenWidth() * 0.10f, game.getScreenHeight() * 0.80f), Color.White);
				Minor.drawString(spriteBatch, 18, "{a} Purchase", new Vector2(game.getScreenWidth() * 0.10f, game.getScreenHeight() * 0.85f), Color.White);
			}
			else
			{
				// Each item starts at a third of the screen height and sits 24 pixels below the
				// last. The selected item uses the selected colour and is shifted 16 pixels right.
				// At a height of 720 the rows fall at 240, 264, 288 and so on.
				textColour = Minor.menuTextColour;
				xOffset = 0;
				
				if (menuChoice == 0)
				{
					textColour = Minor.menuTextSelectedColour;
					xOffset = 16;
				}
				
				// Without a running game, Continue is drawn with zero alpha. Color is a struct, so
				// only this local copy changes, and the row's space is kept.
				if (!game.isGameRunning())
				{
					textColour.A = 0;
				}
				
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Continue", new Vector2((game.getScreenWidth()/2) + xOffset, (game.getScreenHeight()/3) + yOffset), textColour);
			
				textColour = Minor.menuTextColour;
				xOffset = 0;
				
				if (menuChoice == 1)
				{
					textColour = Minor.menuTextSelectedColour;
					xOffset = 16;
				}
				
				yOffset = yOffset + 24;
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "New game", new Vector2((game.getScreenWidth()/2) + xOffset, (game.getScreenHeight()/3) + yOffset), textColour);
			
				textColour = Minor.menuTextColour;
				xOffset = 0;
				
				if (menuChoice == 2)
				{
					textColour = Minor.menuTextSelectedColour;
					xOffset = 16;
				}
				
				yOffset = yOffset + 24;
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Load", new Vector2((game.getScreenWidth()/2) + xOffset, (game.getScreenHeight()/3) + yOffset), textColour);
			
				textColour = Minor.menuTextColour;
				xOffset = 0;
				
				if (menuChoice == 3)
				{
					textColour = Minor.menuTextSelectedColour;
					xOffset = 16;
				}
				
				yOffset = yOffset + 24;
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Help", new Vector2((game.getScreenWidth()/2) + xOffset, (game.getScreenHeight()/3) + yOffset), textColour);
				
				textColour = Minor.menuTextColour;
				xOffset = 0;
				
				if (menuChoice == 4)
				{
					textColour = Minor.menuTextSelectedColour;
					xOffset = 16;
				}
				
				yOffset = yOffset + 24;
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Options", new Vector2((game.getScreenWidth() / 2) + xOffset, (game.getScreenHeight()/3) + yOffset), textColour);
			
				textColour = Minor.menuTextColour;
				xOffset = 0;
				
				if (menuChoice == 5)
				{
					textColour = Minor.menuTextSelectedColour;
					xOffset = 16;
				}
				
				yOffset = yOffset + 24;
				spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Credits", new Vector2((game.getScreenWidth() / 2) + xOffset, (game.getScreenHeight()/3) + yOffset), textColour);
				
				// Unlock game and its 24-pixel row exist only in trial mode, so in the full
				// version the last item moves up one row.
				if (Guide.IsTrialMode)
				{
					textColour = Minor.menuTextColour;
					xOffset = 0;
					
					if (menuChoice == 6)
					{
						textColour = Minor.menuTextSelectedColour;
						xOffset = 16;
					}
					
					yOffset = yOffset + 24;
					spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Unlock game", new Vector2((game.getScreenWidth() / 2) + xOffset, (game.getScreenHeight()/3) + yOffset), textColour);
				}
				
				textColour = Minor.menuTextColour;
				xOffset = 0;
				
				if (menuChoice == 7)
				{
					textColour = Minor.menuTextSelectedColour;
					xOffset = 16;
				}
				
				yOffset = yOffset + 24;
				
				// The label for item 7 follows isGameRunning, matching the action update takes for
				// it.
				if (game.isGameRunning())
				{
					spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "End Current Game", new Vector2((game.getScreenWidth() / 2) + xOffset, (game.getScreenHeight()/3) + yOffset), textColour);
				}
				else
				{
					spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Exit", new Vector2((game.getScreenWidth() / 2) + xOffset, (game.getScreenHeight()/3) + yOffset), textColour);
				}
				
				Minor.drawString(spriteBatch, 18, "{dup} and {ddown} Move", new Vector2(game.getScreenWidth() * 0.10f, game.getScreenHeight() * 0.8f), Minor.menuTextColour);
				Minor.drawString(spriteBatch, 18, "{a} Select", new Vector2(game.getScreenWidth() * 0.10f, game.getScreenHeight() * 0.85f), Minor.menuTextColour);
			}
			
			Minor.drawString(spriteBatch, 14, "Version 1.04", new Vector2(game.getScreenWidth() * 0.70f, game.getScreenHeight() * 0.85f), Minor.menuTextColour);
			
			spriteBatch.End();
			
			// Restores full alpha for the static colours that other screens also read.
			Minor.menuTextColour.A = 255;
			Minor.menuTextSelectedColour.A = 255;
		}
	}
}
