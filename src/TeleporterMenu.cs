/*
 * Asks the player to confirm a teleport to the surface. In update, keyEnterHit calls
 * player.teleport, sets DiedByTeleporter and returns to the previous state, while Back or B return
 * without teleporting. draw shows the prompt over the game scene, faded by transition.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Miner
{
	/// <summary>
	/// The in-game teleporter
	/// </summary>
	class TeleporterMenu : MenuBase
	{
		public TeleporterMenu(Minor game, GameState previousState) : base(game, GameState.TeleporterMenu, previousState)
		{
			menuChoice = 0;
		}
		
		public override void update(float deltaTime)
		{
			base.update(deltaTime);
			
			if (game.keyEnterHit)
			{
				game.player.teleport();
                game.player.DiedByTeleporter = true;
				game.setGameState(this.previousState);
			}
			
			if (game.keyBackHit || game.keyBHit)
			{
				game.setGameState(this.previousState);
			}
			
			// Vibration on the current player's pad is cleared in both update and draw, so the pad
			// stays still while the prompt is open.
			GamePad.SetVibration(Minor.currentPlayer, 0.0f, 0.0f);
		}
	
		public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
		{
			Minor.menuTextColour.A = (byte)(255f * transition);
			Minor.menuTextSelectedColour.A = (byte)(255f * transition);
			
			game.drawGame(gameTime);

			spriteBatch.Begin();

			game.drawMessage(spriteBatch, new Vector2(0.8f, 0.4f), "Do you wish to teleport with\nyour resources to the surface?\n\n\n\n{a} Continue\n{b} Back", transition);
			
			spriteBatch.End();
			
			Minor.menuTextColour.A = 255;
			Minor.menuTextSelectedColour.A = 255;
			
			GamePad.SetVibration(Minor.currentPlayer, 0.0f, 0.0f);
		}
	}
}
