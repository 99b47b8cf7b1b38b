/*
 * Each test plays the game through Play on scripted input and checks both the printed text and the
 * save files in a temporary storage folder of its own. The constructor points MINER_STORAGE at a
 * new folder before any game runs, and Dispose restores the variable and removes the folder. xUnit
 * makes a new instance for every test, so no test sees another's saves. FillSlots seeds that
 * folder before a run, Slot names the file behind each entry, and asserts read Output for anything
 * shown during the run or Screen for the last frame.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Miner.Tests
{
    /// <summary>Saving at the tent, loading, deleting saves and the storage device.</summary>
    public class SaveLoadTests : IDisposable
    {
        // Walks from the start of the trial map onto the tent and stops there.
        const string WalkToTent = "Right 60\nRight 60\nRight 10\nwait 30";
        // Opens the save menu; the first time it signs the profile in after 60 frames.
        const string OpenSaveMenu = "C\nwait 70";
        // From the main menu with no game running; the menu comes after its fade, then signs in after 60 frames.
        const string OpenLoadMenu = "Down\nEnter\nwait 90";

        /// <summary>
        /// Read as a field initializer, before the constructor changes the variable, so Dispose can
        /// put back the earlier value; a null there removes the variable again.
        /// </summary>
        readonly string oldStorage = Environment.GetEnvironmentVariable("MINER_STORAGE");
        /// <summary>
        /// The "N" format gives the Guid as 32 hex digits with no dashes, so every instance gets a
        /// folder name no other test uses.
        /// </summary>
        readonly string storage = Path.Combine(Path.GetTempPath(), "miner-save-" + Guid.NewGuid().ToString("N"));

        public SaveLoadTests()
        {
            // Set before any Play runs, so the game's saves and this class's Slot paths point at
            // the same folder.
            Environment.SetEnvironmentVariable("MINER_STORAGE", storage);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MINER_STORAGE", oldStorage);
            // The folder exists only if the game or FillSlots made it; the delete is recursive.
            if (Directory.Exists(storage))
                Directory.Delete(storage, true);
        }

        string Slot(int n)
        {
            // Files count from 0 while the menus count from 1: with eight files, game0 to game7,
            // the list shows up to "game 8".
            return Path.Combine(storage, "Minor", "game" + n + ".sav");
        }

        // Puts saved games in the slots: the trial map, which has the save format, or the given contents.
        void FillSlots(int count, params string[] contents)
        {
            // CreateDirectory does nothing if the folder is already there.
            Directory.CreateDirectory(Path.Combine(storage, "Minor"));
            for (int n = 0; n < count; n++)
            {
                // For FillSlots(2, "broken"), slot 0 gets the text "broken" and slot 1 a copy of
                // the trial map.
                if (n < contents.Length)
                    File.WriteAllText(Slot(n), contents[n]);
                else
                    File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources/trial_map.sav"), Slot(n));
            }
        }

        [Fact]
        public void SavingAtTheTentWritesNewSlotsAndTheGameGoesOn()
        {
            // The test expects game0 and game1 both to exist, so the save after reopening the menu
            // and pressing Down must go to a new slot as well.
            Play play = Play.Run(Play.ToMenu, Play.NewGame, WalkToTent, OpenSaveMenu, "Enter", "wait 30", "C", "wait 20", "Down", "Enter", "wait 30");
            Assert.True(File.Exists(Slot(0)));
            Assert.True(File.Exists(Slot(1)));
            Assert.Contains("Game Saved", play.Screen);
            Assert.Contains("Money: $300", play.Screen);
            foreach (string text in new[] { "Save Game", "Save game", "New saved game", "game 1   " })
                Assert.Contains(text, play.Output);
        }

        [Fact]
        public void AtEightSavesOnlyOverwritingIsOfferedAndEscapeKeepsTheSave()
        {
            // Eight saves leave no new slot, so the list offers only the existing games.
            FillSlots(8);
            byte[] before = File.ReadAllBytes(Slot(0));

            // PlaceAt(37, 49) stands the player at the save spot without the walk; Escape answers
            // the overwrite question.
            Play play = Play.Run(Play.ToMenu, Play.NewGame, Play.PlaceAt(37, 49), "wait 30", OpenSaveMenu, "Enter", "wait 5", "Escape", "wait 30");
            Assert.Contains("game 8   ", play.Output);
            Assert.DoesNotContain("New saved game", play.Output);
            Assert.Contains("Are you sure you want to", play.Output);
            Assert.Contains("overwrite this save game?", play.Output);
            // Equal bytes show that the cancelled overwrite wrote nothing.
            Assert.Equal(before, File.ReadAllBytes(Slot(0)));
            Assert.DoesNotContain("Game Saved", play.Output);

            // The same storage folder again; this time Enter confirms, so slot 0 changes and no
            // ninth file appears.
            play = Play.Run(Play.ToMenu, Play.NewGame, Play.PlaceAt(37, 49), "wait 30", OpenSaveMenu, "Enter", "wait 5", "Enter", "wait 30");
            Assert.NotEqual(before, File.ReadAllBytes(Slot(0)));
            Assert.Contains("Game Saved", play.Screen);
            Assert.False(File.Exists(Slot(8)));
        }

        [Fact]
        public void DeletingASaveMovesTheLaterSavesDown()
        {
            // Distinct texts show which file ended up in which slot after a delete.
            FillSlots(3, "first", "second", "third");

            // Down picks the second entry and V asks to delete it; Escape leaves all three files.
            Play play = Play.Run(Play.ToMenu, Play.NewGame, Play.PlaceAt(37, 49), "wait 30", OpenSaveMenu, "Down", "V", "wait 5", "Escape", "wait 5");
            Assert.Contains("Delete saved game?", play.Output);
            Assert.Equal("second", File.ReadAllText(Slot(1)));
            Assert.Contains("game 3   ", play.Screen);

            // Confirming shifts "third" from slot 2 into slot 1, so only two entries remain.
            play = Play.Run(Play.ToMenu, Play.NewGame, Play.PlaceAt(37, 49), "wait 30", OpenSaveMenu, "Down", "V", "wait 5", "Enter", "wait 5");
            Assert.Equal("first", File.ReadAllText(Slot(0)));
            Assert.Equal("third", File.ReadAllText(Slot(1)));
            Assert.False(File.Exists(Slot(2)));
            Assert.Contains("game 2   ", play.Screen);
            Assert.DoesNotContain("game 3   ", play.Screen);
        }

        [Fact]
        public void LoadInTheTrialShowsThePurchaseBoxAndLoadsNothing()
        {
            FillSlots(1);

            // Play.Run keeps the trial, so Load shows the purchase box even with a save on disk.
            Play play = Play.Run(Play.ToMenu, "Down", "Enter", "wait 60");
            Assert.Contains("In the full version...", play.Screen);
            Assert.Contains("- Save your game's progress", play.Screen);
            Assert.DoesNotContain("Load game", play.Output);
            Assert.False(play.Game.isGameRunning());

            play = Play.Run(Play.ToMenu, "Down", "Enter", "wait 60", "Escape", "wait 5");
            Assert.DoesNotContain("In the full version...", play.Screen);
            Assert.Contains("Unlock game", play.Screen);
        }

        [Fact]
        public void SavedGameLoadsBackTheWorldAndThePlayer()
        {
            // RunFull is needed because loading is full-game only; the save holds 300 + 1234 =
            // 1534 money, and the later new game checks the money is back to 300 and the dirt is
            // whole before loading.
            Play play = Play.RunFull(Play.ToMenu, Play.NewGame,
                // Dig the dirt at the bottom of the mine entrance: the player drops a row.
                Play.PlaceAt(49, 51), "wait 30", "Enter", "wait 30", "Down+X 200", "wait 30",
                (Action<Minor>)(game => { game.player.increaseMoney(1234); game.player.addItem(Items.Ladder); }),
                Play.PlaceAt(37, 49), "wait 30", OpenSaveMenu, "Enter", "wait 30",
                // Then a new game, in a new world, and load the save from the main menu.
                "Escape", "wait 30", "Down", "Enter", "wait 60", "S", "wait 60",
                Play.PlaceAt(49, 51), "wait 30", "Enter", "wait 30", (Action<Minor>)(game => Assert.Equal(300, game.player.getMoney())),
                (Action<Minor>)(game => Assert.True(game.player.position.Y < 52 * World.tileSize)),
                "Escape", "wait 30", "Down", "Down", "Enter", "wait 60", "Enter", "wait 30",
                (Action<Minor>)(game => Assert.Equal(new Vector2(37 * World.tileSize + 6, 2412), game.player.position, new Near())),
                // The dug tile came back with the world: standing over it, the player drops into the hole.
                Play.PlaceAt(49, 51), "wait 60");
            Assert.Contains("game 1   ", play.Output);
            Assert.Contains("Game Loaded", play.Screen);
            Assert.Equal(1534, play.Game.player.getMoney());
            Assert.NotEqual(-1, play.Game.player.getItem(Items.Ladder));
            // Falling below row 52 shows the dug tile came back with the loaded world.
            Assert.True(play.Game.player.position.Y > 52 * World.tileSize);
            Assert.Contains("Depth: 2", play.Screen);
        }

        [Fact]
        public void LoadMenuListsTheSavesOrSaysThereAreNoneAndSurvivesABrokenSave()
        {
            Play play = Play.RunFull(Play.ToMenu, OpenLoadMenu, "Enter", "wait 30");
            Assert.Contains("There are no saved games to be loaded.", play.Screen);
            Assert.False(play.Game.isGameRunning());

            // A broken save fails to load: the menu reads the device and lists the saves again.
            FillSlots(2, "broken");
            // Slot 0 is broken and slot 1 a trial map; choosing slot 0 fails and the menu lists
            // both again.
            play = Play.RunFull(Play.ToMenu, OpenLoadMenu, "Enter", "wait 30");
            Assert.Contains("game 2   ", play.Screen);
            Assert.Contains("Load game", play.Screen);
            Assert.DoesNotContain("Game Loaded", play.Output);

            // Down picks slot 1, the trial-map copy, which loads.
            play = Play.RunFull(Play.ToMenu, OpenLoadMenu, "Down", "Enter", "wait 30");
            Assert.Contains("Game Loaded", play.Screen);

            // The last save deleted (on the controller's Y), the choice moves up to the save left, which loads.
            File.Copy(Slot(1), Slot(0), true);
            // Slot 0 now holds a good save; on the pad, Y deletes the second entry, A confirms,
            // and A loads the one left.
            play = Play.RunFull(Play.ToMenuWithPad, "Pad.DPadDown\nPad.A\nwait 90\nPad.DPadDown\nPad.Y\nwait 5\nPad.A\nwait 5\nPad.A\nwait 30");
            Assert.False(File.Exists(Slot(1)));
            Assert.Contains("Game Loaded", play.Screen);
        }

        [Fact]
        public void ChangeStorageDeviceSelectsTheDeviceThatSavingUses()
        {
            StorageDevice chosen = null;
            // The fourth main-menu entry, then its second option, changes the device; its value is
            // caught before the save.
            Play play = Play.Run(Play.ToMenu, "Down", "Down", "Down", "Enter", "wait 30", "Down", "Enter", "wait 5",
                (Action<Minor>)(game => chosen = game.device), "Escape", "wait 30", Play.NewGame,
                Play.PlaceAt(37, 49), "wait 30", OpenSaveMenu, "Enter", "wait 30");
            Assert.Contains("Change storage device", play.Output);
            Assert.NotNull(chosen);
            // Same checks reference identity: saving used the very device object chosen.
            Assert.Same(chosen, play.Game.device);
            Assert.True(File.Exists(Slot(0)));
        }

        class Near : System.Collections.Generic.IEqualityComparer<Vector2>
        {
            /// <summary>
            /// Positions match within one unit on each axis: (10.4, 5) and (10.9, 5.5) count as
            /// equal.
            /// </summary>
            public bool Equals(Vector2 a, Vector2 b) { return Math.Abs(a.X - b.X) < 1 && Math.Abs(a.Y - b.Y) < 1; }
            /// <summary>
            /// A constant hash keeps values that Equals would match from being told apart by
            /// hashing.
            /// </summary>
            public int GetHashCode(Vector2 v) { return 0; }
        }
    }
}
