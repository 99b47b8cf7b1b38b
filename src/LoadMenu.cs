/*
 * A load-game menu screen whose update runs each frame in a fixed order. It first makes sure a
 * gamer is signed in, then that a storage device is connected with at least 1048576 bytes free,
 * and only then scans the save files with updateList and handles the menu input. The saveGames
 * list is the state that update and draw share: null means not scanned yet or thrown away, and an
 * empty list means a scan found no files. Loading is put off by one frame through readyToLoad, so
 * draw can show "Loading..." before game.loadGame blocks. Deleting shifts the later files down one
 * slot, so the numbered file names stay contiguous, which updateList needs.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace Miner
{
    class LoadMenu : MenuBase
    {
        /// <summary>
        /// While true, update sends Enter and cancel input to the delete dialog and draw shows the
        /// dark overlay.
        /// </summary>
        bool confirmDelete;
        /// <summary>
        /// Null until a scan has run; set back to null when a load fails, so a fresh device and
        /// scan are requested.
        /// </summary>
        List<SaveGame> saveGames;
        /// <summary>
        /// Set by Enter or Start, shown by draw, and acted on by the next update.
        /// </summary>
        bool readyToLoad;
        
        /// <summary>
        /// Handle from BeginShowStorageDeviceSelector, polled on later frames while
        /// gameSaveRequested is set.
        /// </summary>
        IAsyncResult result;
        /// <summary>
        /// Stops a second device selector from being opened while one is still pending.
        /// </summary>
        bool gameSaveRequested;
        /// <summary>
        /// Counts update calls without a signed-in gamer; once it passes 60 with the Guide hidden,
        /// the sign-in prompt opens.
        /// </summary>
        int counter;
        /// <summary>
        /// Once the prompt has been shown and then closed with still no gamer, the menu gives up
        /// and goes back to the main menu.
        /// </summary>
        bool signInAsked;
        /// <summary>
        /// Set when the selector returns no device, so update stops asking again.
        /// </summary>
        bool chooseStorage;

        public LoadMenu(Minor game, GameState previousState)
            : base(game, GameState.LoadMenu, previousState)
        {
            confirmDelete = false;
            readyToLoad = false;
        }

        /// <summary>
        /// Scans game0.sav, game1.sav and so on, and stops at the first missing file or at
        /// SaveMenu.maxSavedGames. If game0, game1 and game3 exist, only two entries are listed and
        /// game3 is never reached.
        /// </summary>
        public void updateList()
        {
            // Cleared first, so each early return leaves the list in the "not scanned" state, and
            // draw then shows no entries.
            saveGames = null;
            if (Minor.gamer == null) return;
            if (game.device == null) return;
            if (!game.device.IsConnected) return;

            saveGames = new List<SaveGame>();
            StorageContainer saveContainer = null;
            try
            {
            	string path, name;
	            saveContainer = game.device.OpenContainer("Minor");
	            int n = 0;
	            // The loop condition checks again whether the last path exists, so the first gap
	            // ends the scan.
	            do
	            {
	                name = "game" + n.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".sav";
	                path = Path.Combine(saveContainer.Path, name);

	                if (File.Exists(path))
	                {
						SaveGame tempSave = new SaveGame();
						// The date stays at its default value; the label uses the file's last
						// write time instead.
						tempSave.date = new DateTime();
	        
	                    tempSave.fileName = path;
	                    // Raised for the label only, so game0.sav shows as "game 1", then lowered
	                    // again before the loop's own step.
	                    n++;
	                    tempSave.name = "game " + n.ToString(System.Globalization.CultureInfo.InvariantCulture) + "   " + File.GetLastWriteTime(path).ToString(System.Globalization.CultureInfo.InvariantCulture);
	                    n--;
	                    saveGames.Add(tempSave);
	                }
	                n++;
	            } while (File.Exists(path) && n < SaveMenu.maxSavedGames);

                saveContainer.Dispose();
            }
            catch
            {
                if (saveContainer != null)
                {
                    saveContainer.Dispose();
                }
                // The list may be half filled here, since it was created before the exception.
                game.setGameState(GameState.MainMenu);
            }
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);
            // Read again every frame, so a gamer who signs out during the menu sends it back to
            // the sign-in branch.
            Minor.gamer = Gamer.SignedInGamers[Minor.currentPlayer];
            
            if (Minor.gamer == null)
            {
                // The prompt was shown and dismissed without a sign-in.
                if(signInAsked == true && Guide.IsVisible == false)
                {
                    game.setGameState(GameState.MainMenu);
                }
                counter++;
                if(counter>60 && Guide.IsVisible == false)
                {
                    Guide.ShowSignIn(1, false);
                    counter = 0;
                    signInAsked = true;
                }
                return;
            }
            
            bool deviceReady = true;
            if (game.device == null) deviceReady = false;
            else if (!game.device.IsConnected) deviceReady = false;
            else if (game.device.FreeSpace < 1048576L) deviceReady = false;
            if (!deviceReady)
            {
                // A null selection was already handled, so no new selector is opened.
                if (chooseStorage == true) return;
                if (Guide.IsVisible == false && gameSaveRequested == false)
                {
                    gameSaveRequested = true;
                    // Starts the selector without blocking; the result is collected on a later
                    // frame once IsCompleted is true.
                    result = Guide.BeginShowStorageDeviceSelector(Minor.gamer.PlayerIndex, null, null);
                    chooseStorage = false;
                }

                if (gameSaveRequested && result.IsCompleted)
                {
                    game.device = Guide.EndShowStorageDeviceSelector(result);
                    if (game.device == null)
                    {
                        chooseStorage = true;
                        game.setGameState(GameState.MainMenu);
                        return;
                    }
                    // The same three checks as above, applied to the device that was just chosen.
                    bool gameSaveTest = true;
                    if (game.device == null) gameSaveTest = false;
                    else if (!game.device.IsConnected) gameSaveTest = false;
                    else if (game.device.FreeSpace < 1048576L) gameSaveTest = false;
                    if (gameSaveTest)
                    {
                        gameSaveRequested = false;
                        // Clearing the flag lets a later loss of the device open the selector
                        // again.
                        updateList();
                    }
                    else
                    {
                        game.setGameState(GameState.MainMenu);
                    }
                }
            }
            else
            {
                // The device is non-null here, because deviceReady required it.
                bool saveTest = true;
                if (!game.device.IsConnected) saveTest = false;
                else if (game.device.FreeSpace < 1048576L) saveTest = false;
                if (saveTest)
                {
                    // Scans only once; later frames reuse the list until it is set back to null.
                    if (saveGames == null)
                    {
                        updateList();
                    }
                }
                else
                {
                    game.setGameState(GameState.GameLoop);
                }
                
            }

            // Input is ignored while the Guide overlay is open.
            if (Guide.IsVisible == false)
            {
                if (confirmDelete == false)
                {
                    // Outside the delete dialog, the pad's Back button or Escape plays a click and
                    // sets the GameLoop state.
                    if (GamePad.GetState(Minor.currentPlayer).Buttons.Back == ButtonState.Pressed || (game.keyEscapeHit == true && confirmDelete == false))
                    {
                        try { Minor.clickSound.Play(); }
                        catch { ; }
                        game.setGameState(GameState.GameLoop);
                    }
                }

                if (confirmDelete)
                {
                    // Any cancel key closes the dialog and keeps the file.
                    if (game.keyBackHit == true || game.keyBHit == true || game.keyEscapeHit == true)
                    {
                        confirmDelete = false;
                        try { Minor.clickSound.Play(); }
                        catch { ; }
                    }
                    if (game.keyEnterHit == true)
                    {
                        if (game.device != null && Minor.gamer != null && game.device.IsConnected == true)
                        {
                            StorageContainer saveContainer = null;
                            try
                            {
                                saveContainer = game.device.OpenContainer("Minor");
                                // Deletes the chosen file, copies each later file one slot down,
                                // then deletes the last slot. With three saves and choice 0:
                                // delete game0, copy game1 to game0, copy game2 to game1, delete
                                // game2. When the last entry is chosen the loop does not run, and
                                // the second delete targets a file that is already gone;
                                // File.Delete does not throw for a missing file.
                                File.Delete(saveGames[menuChoice].fileName);
                                for(int n = menuChoice+1;n<saveGames.Count;n++)
                                {
                                    File.Copy(saveGames[n].fileName, saveGames[n-1].fileName, true);
                                }
                                File.Delete(saveGames[saveGames.Count-1].fileName);
                                saveContainer.Dispose();
                            }
                            catch
                            {
                                // On any failure the container is disposed and the menu goes to
                                // the GameLoop state without scanning again.
                                if (saveContainer != null)
                                {
                                    saveContainer.Dispose();
                                }
                                game.setGameState(GameState.GameLoop);
                                return;
                            }
                            // Scans again, then pulls the selection back into range. With three
                            // saves and choice 2 deleted, the count drops to 2 and the choice
                            // becomes 1. An emptied list keeps choice 0.
                            updateList();
                            if (menuChoice >= saveGames.Count && menuChoice > 0)
                            {
                                menuChoice = saveGames.Count - 1;
                            }
                            confirmDelete = false;
                            try { Minor.affirmSound.Play(); }
                            catch { ; }
                        }
                    }
                }
                else
                {
                    
                    // The left stick builds up menuChange at 10 × Y per second. With Y = 0.5 and
                    // deltaTime 0.016, each frame adds 0.08, so one step comes after about 13
                    // frames. Inside ±0.01 it resets.
                    GamePadState gamepadState = GamePad.GetState(Minor.currentPlayer);
                    if (gamepadState.IsConnected)
                    {
                        if (gamepadState.ThumbSticks.Left.Y > 0.01f)
                        {
                            menuChange += deltaTime * 10.0f * (gamepadState.ThumbSticks.Left.Y);
                        }
                        else if (gamepadState.ThumbSticks.Left.Y < -0.01f)
                        {
                            menuChange += deltaTime * 10.0f * (gamepadState.ThumbSticks.Left.Y);
                        }
                        else
                        {
                            menuChange = 0;
                        }
                    }
                    // Up moves the selection back and wraps from 0 to the last entry. The click
                    // plays only when it does not wrap.
                    if (saveGames != null && (game.keyUpHit == true || menuChange >= 1.0f))
                    {
                        menuChoice--;
                        if (menuChoice < 0)
                        {
                            menuChoice = saveGames.Count - 1;
                        }
                        else
                        {
                            try { Minor.clickSound.Play(); }
                            catch { ; }
                        }
                    }
                    // Down wraps from the last entry to 0, with the same click rule.
                    if (saveGames != null && (game.keyDownHit == true || menuChange <= -1.0f))
                    {
                        menuChoice++;
                        if (menuChoice >= saveGames.Count)
                        {
                            menuChoice = 0;
                        }
                        else
                        {
                            try { Minor.clickSound.Play(); }
                            catch { ; }
                        }
                    }
                    // Resets after the stick has gone past ±1, so holding the stick repeats the
                    // step at the rate of the build-up.
                    if (menuChange < -1.0f) menuChange = 0;
                    if (menuChange > 1.0f) menuChange = 0;

                    // Runs one frame after Enter set the flag, so the "Loading..." text has been
                    // drawn. On failure, clearing the device and the list makes the next update
                    // open the storage selector again.
                    if (readyToLoad == true)
                    {
                            if (game.loadGame(saveGames[menuChoice].fileName))
                            {
                                game.setGameState(GameState.GameLoop);
                            }
                            else
                            {
                                game.device = null;
                                saveGames = null;
                            }
                    }
                    // Cleared every frame, so a load is tried only once for each press.
                    readyToLoad = false;
                    if (game.keyEnterHit == true || game.keyStartHit == true)
                    {
                        // Loading is allowed only when there is an entry to load.
                        if (saveGames != null && saveGames.Count > 0)
                        {
                            try { Minor.affirmSound.Play(); }
                            catch { ; }
                            readyToLoad = true;
                        }
                    }
                    if (game.keyBackHit == true || game.keyBHit == true || game.keyEscapeHit == true)
                    {
                        try { Minor.clickSound.Play(); }
                        catch { ; }
                        game.setGameState(GameState.MainMenu);
                    }
                    // Y opens the delete dialog only when there is an entry to delete.
                    if (game.keyYHit == true)
                    {
                        if (saveGames != null && saveGames.Count > 0)
                        {
                        	confirmDelete = true;
                            try { Minor.clickSound.Play(); }
                            catch { ; }
                        }
                    }
                }
            }
        }

        public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Fades the shared menu colours by transition, where 0 is invisible and 1 is opaque.
            // Because these colours are static, their alpha is put back to 255 at the end of draw.
            Minor.menuTextColour.A = (byte)(transition * 255.0f);
            Minor.menuTextSelectedColour.A = (byte)(transition * 255.0f);
            Color textColour = Minor.menuTextColour;

            float x = 0;
            float y = 0;

            spriteBatch.Begin();
            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Load game", new Vector2(game.getScreenWidth() / 2, game.getScreenHeight() * 0.1f), Minor.menuTextColour);

            if (game.device != null)
            {
                if (saveGames != null)
                {
                    // Rows are 24 pixels apart, starting a quarter of the way down the screen. The
                    // selected row is shifted 16 pixels right and uses the selected colour.
                    for (int n = 0; n < saveGames.Count; n++)
                    {
                        textColour = Minor.menuTextColour;
                        x = 0;
                        if (menuChoice == n)
                        {
                            textColour = Minor.menuTextSelectedColour;
                            x = 16;
                        }
                        spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], saveGames[n].name, new Vector2(game.getScreenWidth() / 3 + x, game.getScreenHeight() / 4 + y), textColour);

                        y += 24;
                    }
                    if (saveGames.Count == 0)
                    {
                        textColour = Minor.menuTextColour;
                        x = -(game.getScreenWidth() / 2);

                        spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "There are no saved games to be loaded.", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() / 4 + y), textColour);
                    }
                }
            }

            if (confirmDelete)
            {
                // Darkens the whole screen with alpha 200 behind the confirmation text.
                spriteBatch.Draw(game.dark, new Rectangle(0, 0, game.getScreenWidth(), game.getScreenHeight()), new Color((byte)0, (byte)0, (byte)0, (byte)200));

                Minor.drawString(spriteBatch, 18, "Delete saved game?", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.5f), Color.White);
                Minor.drawString(spriteBatch, 18, "{b} Back", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.8f), Color.White);
                Minor.drawString(spriteBatch, 18, "{a} Confirm Delete", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.85f), Color.White);
            }
            else
            {
                // Hints for moving, loading and deleting appear only when the list has entries;
                // the Back hint always shows.
                if (saveGames != null && saveGames.Count > 0)
                {
                    Minor.drawString(spriteBatch, 18, "{dup} and {ddown} Move", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.7f), Minor.menuTextColour);
                    Minor.drawString(spriteBatch, 18, "{a} Load", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.75f), Minor.menuTextColour);
                }
                Minor.drawString(spriteBatch, 18, "{b} Back", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.8f), Minor.menuTextColour);
                if (saveGames != null && saveGames.Count > 0)
                {
                    Minor.drawString(spriteBatch, 18, "{y} Delete", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.85f), Minor.menuTextColour);
                }
            }
            // Drawn on the frame before update calls loadGame.
            if (readyToLoad == true)
            {
                game.drawMessage(spriteBatch, new Vector2(3.0f,1.0f), "", 1.0f);
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Loading...", new Vector2(game.getScreenWidth() / 2 - 64.0f * Minor.screenScale, game.getScreenHeight() / 2), Color.White);
            }
            spriteBatch.End();
            Minor.menuTextColour.A = 255;
            Minor.menuTextSelectedColour.A = 255;
        }
    }

}
