/*
 * Manages a save-slot menu that needs a signed-in gamer and a connected storage device with at
 * least 1 MiB free before it lists or writes anything. update keeps asking for sign-in, then polls
 * the asynchronous storage selector, and once the device is ready fills saveGames from
 * consecutively numbered files game0.sav, game1.sav and so on, up to maxSavedGames. One extra row
 * past the list means a new save: confirming it writes a new file, while confirming an existing
 * row asks about overwriting first. Y or Inventory asks about deleting, then shifts later files
 * down so the numbering stays gapless. Confirmations take effect one frame later through the ready
 * flags, so draw can show "Saving..." before the write blocks.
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
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Miner
{
    class SaveMenu : MenuBase
    {
        /// <summary>
        /// While true, update handles only the delete confirm and cancel, and returns before
        /// navigation.
        /// </summary>
        bool confirmDelete = false;
        /// <summary>
        /// Caps the slots; when the list is full the new-save row is hidden and navigation skips
        /// it.
        /// </summary>
        public static int maxSavedGames = 8;
        /// <summary>
        /// Null means not loaded or device unusable; update reloads it whenever it is null and the
        /// device is ready.
        /// </summary>
        List<SaveGame> saveGames;
        /// <summary>
        /// Set by confirm in one frame and acted on in the next, after draw has shown "Saving...".
        /// </summary>
        bool readyToSave = false;
        bool readyToSaveOver = false;
        bool overWriteConfirm = false;
        /// <summary>
        /// Handle from the storage selector, polled every frame until IsCompleted.
        /// </summary>
        IAsyncResult result;
        /// <summary>
        /// True from opening the storage selector until a usable device has been accepted.
        /// </summary>
        bool gameSaveRequested;
        /// <summary>
        /// Counts frames without a signed-in gamer; the sign-in guide opens after more than 60 of
        /// them.
        /// </summary>
        int counter;
        bool signInAsked = false;
        /// <summary>
        /// Set when the selector closed without a device; update then does nothing, and the next
        /// draw returns to the game loop.
        /// </summary>
        bool chooseStorage = false;

        public SaveMenu(Minor game, GameState previousState) :
            base(game, GameState.SaveMenu, previousState)
        {
            overWriteConfirm = false;
            readyToSave = false;
            confirmDelete = false;
        }

        public void updateList()
        {
            // Nulled first, so every early return leaves the list marked as not loaded.
            saveGames = null;
            if (Minor.gamer == null)
            {
                return;
            }
            if (game.device == null)
            {
                return;
            }
            if (!game.device.IsConnected)
            {
                return;
            }

            saveGames = new List<SaveGame>();
            saveGames.Clear();

            StorageContainer storageContainer = null;
            try
            {
                string fullFilename;
                string filename;

                storageContainer = game.device.OpenContainer("Minor");

                int slot = 0;
                // Stops at the first missing file or at maxSavedGames. If game0 and game1 exist
                // but game2 does not, two entries are listed and any later files are ignored.
                while (true)
                {
                    filename = "game" + slot.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".sav";
                    fullFilename = System.IO.Path.Combine(storageContainer.Path, filename);
                    if (System.IO.File.Exists(fullFilename))
                    {
                        SaveGame saveGame = new SaveGame();
                        // The date field stays at the default DateTime; the shown time comes from
                        // the file's last write time, put into the name.
                        saveGame.date = new DateTime();
                        saveGame.fileName = fullFilename;
                        // The shown slot number is one-based, so game0.sav is listed as "game 1";
                        // the increment is undone straight after.
                        slot++;
                        saveGame.name = "game " + slot.ToString(System.Globalization.CultureInfo.InvariantCulture) + "   " + System.IO.File.GetLastWriteTime(fullFilename).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        slot--;
                        saveGames.Add(saveGame);
                    }
                    slot++;
                    // fullFilename still names the slot just checked, so a missing file ends the
                    // scan.
                    if (System.IO.File.Exists(fullFilename) == false ||
                        slot >= SaveMenu.maxSavedGames)
                    {
                        break;
                    }
                }

                storageContainer.Dispose();
            }
            catch
            {
                if (storageContainer != null)
                {
                    storageContainer.Dispose();
                }
                // Any storage exception leaves the menu, and saveGames keeps whatever entries were
                // gathered before the failure.
                game.setGameState(GameState.GameLoop);
            }
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);
            // Refreshed every frame. Without a gamer, only the sign-in handling below runs.
            Minor.gamer = Gamer.SignedInGamers[Minor.currentPlayer];
            if (Minor.gamer == null)
            {
                // If sign-in was already offered and the guide has closed with nobody signed in,
                // the menu gives up.
                if (signInAsked && Guide.IsVisible == false)
                {
                    game.setGameState(GameState.GameLoop);
                }
                counter++;
                if (counter > 60 && (Guide.IsVisible == false))
                {
                    Guide.ShowSignIn(1, false);
                    counter = 0;
                    signInAsked = true;
                }
                return;
            }


            // A device counts as usable only when connected with at least 1,048,576 bytes free.
            if (game.device == null ||
                game.device.IsConnected == false ||
                game.device.FreeSpace < 1024*1024)
            {
                if (chooseStorage)
                {
                    return;
                }
                // Search for a device
                if (Guide.IsVisible == false && !gameSaveRequested)
                {
                    gameSaveRequested = true;
                    result = Guide.BeginShowStorageDeviceSelector(Minor.gamer.PlayerIndex, null, null);
                    chooseStorage = false;
                }

                // result is non-null here, because gameSaveRequested is set only together with it.
                if (gameSaveRequested && result.IsCompleted)
                {
                    game.device = Guide.EndShowStorageDeviceSelector(result);
                    // No device chosen: draw is skipped for this frame, and the flag makes the
                    // next draw leave the menu.
                    if (game.device == null)
                    {
                        chooseStorage = true;
                        game.SuppressDraw();
                        return;
                    }
                    if (game.device == null ||
                        game.device.IsConnected == false ||
                        game.device.FreeSpace < 1024 * 1024)
                    {
                        game.setGameState(GameState.GameLoop);
                    }
                    else
                    {
                        gameSaveRequested = false;
                        updateList();
                    }
                }
            }
            else if (game.device.IsConnected == true &&
                game.device.FreeSpace >= 1024 * 1024)
            {
                // Device is fine but the list is missing, for example after a failed save, so the
                // list is rebuilt.
                if (saveGames == null)
                {
                    updateList();
                }
            }
            else
            {
                game.setGameState(GameState.GameLoop);
            }


            // While the system guide is on screen, no menu input is handled.
            if (Guide.IsVisible == false)
            {
                if (overWriteConfirm == false &&
                    confirmDelete == false)
                {
                    if (game.keyBackHit || game.keyBHit || game.keyEscapeHit)
                    {
                        game.setGameState(GameState.GameLoop);
                        try
                        {
                            Minor.clickSound.Play();
                        }
                        catch
                        {
                        }
                    }
                }


                // The overwrite was confirmed in an earlier frame; the write happens now, after
                // "Saving..." has been drawn.
                if (readyToSaveOver == true)
                {
                    readyToSaveOver = false;

                    // Index saveGames.Count is the new-save row and never holds an existing file
                    // to overwrite.
                    if (menuChoice != saveGames.Count)
                    {
                        if (game.saveGame(saveGames[menuChoice].fileName))
                        {
                            game.setGameState(GameState.GameLoop);
                        }
                        else
                        {
                            // A failed write drops the device and the list, so the next update
                            // goes back to device selection.
                            game.device = null;
                            saveGames = null;
                            return;
                        }
                    }

                }
                readyToSaveOver = false;

                if (overWriteConfirm == true)
                {
                    if (game.keyBackHit || game.keyBHit || game.keyEscapeHit)
                    {
                        overWriteConfirm = false;
                        try
                        {
                            Minor.clickSound.Play();
                        }
                        catch
                        {
                        }
                        
                    }
                    if (game.keyEnterHit && game.device != null && Minor.gamer != null)
                    {
                        overWriteConfirm = false;
                        // Only flags the write; it runs next frame in the readyToSaveOver branch.
                        readyToSaveOver = true;
                    }
                }

                if (confirmDelete == true)
                {
                    if (game.keyBackHit || game.keyBHit || game.keyEscapeHit)
                    {
                        confirmDelete = false;
                        try
                        {
                            Minor.clickSound.Play();
                        }
                        catch
                        {
                        }
                    }
                    // Deletes the chosen file, then copies each later file onto its predecessor.
                    // With game0 to game3 and index 1 deleted, game2 goes to game1, game3 goes to
                    // game2, and game3 is removed. The numbering stays gapless, which updateList
                    // needs because it stops at the first missing file.
                    if (game.keyEnterHit && game.device != null && Minor.gamer != null && game.device.IsConnected)
                    {
                        StorageContainer storageContainer = null;
                        try
                        {
                            storageContainer = game.device.OpenContainer("Minor");
                            System.IO.File.Delete(saveGames[menuChoice].fileName);
                            for (int i = menuChoice + 1; i < saveGames.Count; i++)
                            {
                                System.IO.File.Copy(
                                      saveGames[i].fileName,
                                      saveGames[i - 1].fileName,
                                      true
                                    );
                            }
                            // When the last row itself was deleted this targets an already-deleted
                            // path; File.Delete does not throw for a missing file.
                            System.IO.File.Delete(saveGames[saveGames.Count - 1].fileName);

                            storageContainer.Dispose();
                        }
                        catch
                        {
                            if (storageContainer != null)
                            {
                                storageContainer.Dispose();
                            }
                            // Any storage failure during deletion leaves the menu.
                            game.setGameState(GameState.GameLoop);
                            return;
                        }
                        updateList();
                        confirmDelete = false;
                        try
                        {
                            Minor.affirmSound.Play();
                        }
                        catch
                        {
                        }
                    }
                    // Returning here keeps the delete prompt modal: navigation, save and delete
                    // keys are ignored while it is open.
                    return;
                }


                if (overWriteConfirm == false &&
                    confirmDelete == false)
                {

                   if (GamePad.GetState(Minor.currentPlayer).Buttons.Back == ButtonState.Pressed || game.keyEscapeHit)
                   {
                       try
                       {
                           Minor.clickSound.Play();
                       }
                       catch
                       {
                       }
                       game.setGameState(GameState.GameLoop);
                   }

                   GamePadState gamePadState = GamePad.GetState(Minor.currentPlayer);
                   if (gamePadState.IsConnected)
                   {
                       // Positive stick Y means up, and an accumulated +1 moves the selection up.
                       // Accumulation runs at 10 times the deflection per second.
                       if (gamePadState.ThumbSticks.Left.Y > 0.01f)
                       {
                           this.menuChange += deltaTime * 10 * gamePadState.ThumbSticks.Left.Y;
                       }
                       else if (gamePadState.ThumbSticks.Left.Y < -0.01f)
                       {
                           this.menuChange += deltaTime * 10 * gamePadState.ThumbSticks.Left.Y;
                       }
                       else
                       {
                           this.menuChange = 0;
                       }
                   }
                   // Moving up from the first row wraps to the new-save row at index Count, or to
                   // the last saved row when the list is full. The click sound plays only when
                   // there is no wrap.
                   if (saveGames != null && (game.keyUpHit || menuChange >= 1))
                   {
                       this.menuChoice -= 1;
                       if (this.menuChoice < 0)
                       {
                           this.menuChoice = saveGames.Count;
                           if (this.menuChoice == maxSavedGames)
                           {
                               this.menuChoice = maxSavedGames - 1;
                               if (this.menuChoice < 0)
                               {
                                   this.menuChoice = 0;
                               }
                           }
                           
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

                   // Moving down wraps to the top past the new-save row. With 3 saves the rows are
                   // 0 to 3, and stepping down from 3 gives 4, which wraps to 0. A full list wraps
                   // at maxSavedGames.
                   if (saveGames != null && (game.keyDownHit || menuChange <= -1))
                   {
                       this.menuChoice += 1;
                       if (this.menuChoice == maxSavedGames)
                       {
                           this.menuChoice = 0;
                       }

                       if (this.menuChoice > saveGames.Count)
                       {
                           this.menuChoice = 0;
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

                   if (menuChange < -1)
                   {
                       menuChange = 0;
                   }
                   if (menuChange > 1)
                   {
                       menuChange = 0;
                   }

                    // Acts on a confirm from the previous frame. The new-save row writes a file
                    // numbered by menuChoice, which equals Count, so it takes the next consecutive
                    // slot; an existing row opens the overwrite prompt instead.
                    if (readyToSave == true)
                    {
                        if (menuChoice == saveGames.Count)
                        {
                            if (game.saveGame("game" + menuChoice.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".sav"))
                            {
                                game.setGameState(GameState.GameLoop);
                            }
                            else
                            {
                                game.device = null;
                                readyToSave = false;
                                saveGames = null;
                                return;
                            }
                            
                        }
                        else
                        {
                            overWriteConfirm = true;
                        }
                    }

                    // Cleared every frame so a confirm is acted on exactly once.
                    readyToSave = false;
                    if (game.keyEnterHit || game.keyStartHit)
                    {
                        readyToSave = true;
                        try
                        {
                            Minor.affirmSound.Play();
                        }
                        catch
                        {
                        }
                    }

                    if (game.keyInventoryHit || game.keyYHit)
                    {
                        // Only existing rows can be deleted; the new-save row ignores this key.
                        if (menuChoice != saveGames.Count)
                        {
                            confirmDelete = true;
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
        }

        public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Minor.menuTextColour.A = (byte)(255 * transition);
            Minor.menuTextSelectedColour.A = (byte)(255 * transition);
            Color colour = Minor.menuTextColour;

            float dx = 0;
            float dy = 0;

            spriteBatch.Begin();
            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Save game", new Vector2(game.getScreenWidth() / 2, game.getScreenHeight() * 0.1f), Minor.menuTextColour);
            // The list is drawn only once a device and a loaded list both exist.
            if (game.device != null && saveGames != null)
            {
                for (int i = 0; i < saveGames.Count; i++)
                {
                    colour = Minor.menuTextColour;
                    dx = 0;
                    if (menuChoice == i)
                    {
                        colour = Minor.menuTextSelectedColour;
                        // The selected row is highlighted and indented 16 px; rows are spaced 24
                        // px apart.
                        dx = 16;
                    }
                    spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], saveGames[i].name, new Vector2(game.getScreenWidth() / 3 + dx, game.getScreenHeight() / 4 + dy), colour);
                    dy += 24;
                }
                colour = Minor.menuTextColour;
                dx = 0;
                if (menuChoice == saveGames.Count)
                {
                    colour = Minor.menuTextSelectedColour;
                    dx = 16;
                }
                // When the list is full the new-save row is not drawn, although dy still advances.
                if (saveGames.Count != SaveMenu.maxSavedGames)
                {
                    spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "New saved game", new Vector2(game.getScreenWidth() / 3 + dx, game.getScreenHeight() / 4 + dy), colour);
                }
                dy += 24;
            }

            if (confirmDelete)
            {
                // Dims everything behind the delete prompt at alpha 200 of 255.
                spriteBatch.Draw(game.dark, new Rectangle(0, 0, game.getScreenWidth(), game.getScreenHeight()), new Color((byte)0, (byte)0, (byte)0, (byte)200));
                Minor.drawString(spriteBatch, 18, "Delete saved game?", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.5f), Color.White);
                Minor.drawString(spriteBatch, 18, "{b} Back", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.8f), Color.White);
                Minor.drawString(spriteBatch, 18, "{a} Confirm Delete", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.85f), Color.White);
            }
            else
            {
                Minor.drawString(spriteBatch, 18, "{dup} and {ddown} Move", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.7f), Minor.menuTextColour);
                Minor.drawString(spriteBatch, 18, "{a} Save", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.75f), Minor.menuTextColour);
                Minor.drawString(spriteBatch, 18, "{b} Back", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.8f), Minor.menuTextColour);
                // The delete hint appears only when an existing row is selected.
                if (saveGames != null && saveGames.Count > 0 && menuChoice != saveGames.Count)
                {
                    Minor.drawString(spriteBatch, 18, "{y} Delete", new Vector2(game.getScreenWidth() * 0.1f, game.getScreenHeight() * 0.85f), Minor.menuTextColour);
                }
            }
            // Shown during the frame between a confirm and the actual write.
            if (readyToSave || readyToSaveOver)
            {
                game.drawMessage(spriteBatch, new Vector2(3f, 1f), "", 1f);
                spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Saving...", new Vector2(game.getScreenWidth() / 2 - 64 * Minor.screenScale, game.getScreenHeight() / 2), Color.White);
            }
            else if (overWriteConfirm)
            {
                game.drawMessage(spriteBatch, new Vector2(0.6f, 0.31f), "Are you sure you want to\noverwrite this save game?\n\n\n{a} Confirm\n{b} Back", 1f);
            }
            spriteBatch.End();

            Minor.menuTextColour.A = 255;
            Minor.menuTextSelectedColour.A = 255;
            // The exit after a cancelled device choice happens here, because update returns early
            // while chooseStorage is set; transition is zeroed first, before the state change.
            if (chooseStorage)
            {
                transition = 0f;
                game.setGameState(GameState.GameLoop);
            }


        }

    }
}
