/*
 * Drives the game through scripted steps with Play.Run (trial) and Play.RunFull (full version) and
 * checks the menus and screens it reaches: main-menu movement, tutorial and help pages, pausing
 * and ending a game, the exit up-sell, unlocking, options, credits, in-game tips and a missing
 * map. A script mixes strings of newline-separated steps (key names and "wait N" frames) with
 * Action<Minor> callbacks that run between steps, so a test can assert mid-run or change the game.
 * Afterwards play.Screen holds the final frame's text, play.Output everything printed during the
 * run, and play.Game the game itself.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Miner.Tests
{
    /// <summary>The menus and screens: main menu, pause, exit, unlock, options, help, credits, tutorial and tips.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Joins the step with newlines, so Press("Down", 3) becomes "Down\nDown\nDown", three
        /// steps in one script string; zero times gives an empty string.
        /// </summary>
        static string Press(string step, int times)
        {
            return string.Join("\n", Enumerable.Repeat(step, times));
        }

        /// <summary>
        /// Returns a check that runs between steps, so the test fails at that exact point if the
        /// game is in another state, not only at the end.
        /// </summary>
        static Action<Minor> InState(GameState state)
        {
            return game => Assert.Equal(state, game.getGameState());
        }

        /// <summary>
        /// Returns its argument unchanged; this gives an untyped lambda such as game =&gt; ... the
        /// type Action&lt;Minor&gt;, which it would otherwise lack among the mixed string steps.
        /// </summary>
        static Action<Minor> Call(Action<Minor> call)
        {
            return call;
        }

        /// <summary>
        /// Parses the characters from index 10 up to the first newline of the final screen as the
        /// frame number it was drawn on; tests compare it with their waits to show the program
        /// stopped early.
        /// </summary>
        static int LastFrame(Play play)
        {
            return int.Parse(play.Screen.Substring(10, play.Screen.IndexOf('\n') - 10));
        }

        [Fact]
        public void MainMenuMovesWithinItsEntries()
        {
            // No game: Escape stays, "Continue" is skipped going up, Down stops at "Exit", S chooses as Enter does.
            Play play = Play.Run(Play.ToMenu, "Escape", "wait 30", InState(GameState.MainMenu),
                "Up", "S", "wait 30", InState(GameState.TutorialScreen));
            // Nine Downs overshoot the last entry and stop on "Exit"; in the trial, choosing it
            // shows the up-sell.
            play = Play.Run(Play.ToMenu, Press("Down", 9), "Enter", "wait 30");
            Assert.Contains("In the full version...", play.Screen);

            // The full game has no "Unlock game": Up from "Exit" lands on "Credits".
            play = Play.RunFull(Play.ToMenu, Press("Down", 9), "Up", "Enter", "wait 30");
            // Up from "Exit" opens the credits here, which shows that the entry above "Exit" is
            // "Credits".
            Assert.Contains("Game design / Graphics / Programming:", play.Screen);
            Assert.DoesNotContain("Unlock game", play.Output);
        }

        [Fact]
        public void ControllerReachesTheMainMenuAndOpensHelp()
        {
            // With the controller, two DPadDowns from the first entry reach Help, the same spot
            // two Downs reach on the keyboard, and A chooses it.
            Play play = Play.Run(Play.ToMenuWithPad, "Pad.DPadDown", "Pad.DPadDown", "Pad.A", "wait 30");
            Assert.Contains("Controls", play.Screen);
            Assert.Equal(GameState.HelpScreen, play.Game.getGameState());
        }

        [Fact]
        public void TutorialPagesGoForwardWithEnterThenTheGameRuns()
        {
            // Enter again within the 500 ms cool-down turns no page.
            Play play = Play.Run(Play.ToMenu, "Enter", "wait 60", "Enter", "Enter", "wait 30");
            // Only one page turned: the first Enter moved from "Controls" to the shop page, and
            // the second fell inside the cool-down.
            Assert.Contains("This is the shop.", play.Screen);

            // Six Enters, each followed by a 35-frame wait that outlasts the cool-down, walk
            // through the seven pages and stay on the tutorial; the seventh Enter starts the game.
            play = Play.Run(Play.ToMenu, "Enter", "wait 60", Press("Enter\nwait 35", 6), InState(GameState.TutorialScreen),
                "Enter", "wait 60");
            foreach (string page in new[] { "Controls", "This is the shop.", "Save your game by pressing", "The grass you are standing on",
                "kerosene from running low", "This is the mine entrance.", "getting\nout of the mine" })
                Assert.Contains(page, play.Output);
            Assert.Contains("Money: $300", play.Screen);
            Assert.True(play.Game.isGameRunning());

            // Escape on the first tutorial page skips the remaining pages and starts the game at
            // once.
            play = Play.Run(Play.ToMenu, "Enter", "wait 60", "Escape", "wait 60");
            Assert.Contains("Money: $300", play.Screen);
        }

        [Fact]
        public void PauseContinueAndEndTheGame()
        {
            // The extra $1000 makes a continued game distinguishable from a fresh one. A second
            // Escape closes the pause menu back into the game, and with "Continue" listed, seven
            // Downs from the top reach the entry that ends the running game.
            Play play = Play.Run(Play.ToMenu, Play.NewGame, Call(game => game.player.increaseMoney(1000)),
                "Escape", "wait 30", InState(GameState.MainMenu),
                "Enter", "wait 30", InState(GameState.GameLoop),
                "Escape", "wait 30", "Escape", "wait 30", InState(GameState.GameLoop),
                "Escape", "wait 30", Press("Down", 7), "Enter", "wait 30", Call(game => Assert.False(game.isGameRunning())),
                "Escape", "wait 30", InState(GameState.MainMenu));
            // "Continue" was printed while the game ran but is gone from the final menu, since no
            // game is running any more.
            Assert.Contains("Continue", play.Output);
            Assert.DoesNotContain("Continue", play.Screen);
            Assert.Contains("\nExit\n", play.Screen);

            // A new game after ending one starts the trial map afresh.
            play = Play.Run(Play.ToMenu, Play.NewGame, Call(game => game.player.increaseMoney(1000)),
                "Escape", "wait 30", Press("Down", 7), "Enter", "wait 30", Press("Up", 7), "Enter", "wait 60", "S", "wait 60");
            // Up seven times returns to the top entry, and Enter starts a new game; $300 rather
            // than $1300 shows the trial map was reloaded.
            Assert.Contains("Money: $300", play.Screen);
        }

        [Fact]
        public void ExitShowsTheUpSellInTheTrialThenEndsTheProgram()
        {
            // Purchase closes the box and buys nothing; Escape in the box ends the program.
            Play play = Play.Run(Play.ToMenu, Press("Down", 6), "Enter", "wait 30", "Enter", "wait 30", InState(GameState.MainMenu),
                "Enter", "wait 30", "Escape", "wait 600");
            // Six Downs reach "Exit" in the trial. The first Enter opens the up-sell and the
            // second, on "Purchase", only closes it. The next Enter reopens it, and Escape ends
            // the program.
            foreach (string line in new[] { "In the full version...", "- Save your game's progress", "Exit", "Purchase" })
                Assert.Contains(line, play.Screen);
            // The run asked for 600 frames of waiting, but the last frame drawn is below 300, so
            // the program ended during the wait.
            Assert.True(LastFrame(play) < 300);

            // The full game exits at once; Down from "Credits" skips the missing "Unlock game".
            play = Play.RunFull(Play.ToMenu, Press("Down", 5), "Enter", "wait 600");
            Assert.DoesNotContain("In the full version...", play.Output);
            Assert.True(LastFrame(play) < 200);
        }

        [Fact]
        public void UnlockGameBuysNothingWithoutLive()
        {
            // Nobody signed in, then a local profile: neither "Unlock game" nor the Load box's Purchase unlocks the trial.
            Play play = Play.Run(Play.ToMenu, Press("Down", 5), "Enter", "wait 30", InState(GameState.MainMenu),
                Call(game => Guide.ShowSignIn(1, false)), "Enter", "wait 30",
                Press("Up", 4), "Enter", "wait 30", "Enter", "wait 30", "Enter", "wait 30");
            // The final screen still shows the trial up-sell, so nothing was unlocked.
            Assert.Contains("In the full version...", play.Screen);
        }

        [Fact]
        public void OptionsToggleTheViewableAreaAndPickTheStorageDevice()
        {
            // Options is the fourth entry. The first Enter toggles the viewable area and the next
            // chosen entry picks a storage device. After three more Downs, "Back" returns to the
            // menu. Options is reopened, toggled back and left with Escape, then opened once more
            // so that the final screen shows the toggled-back label.
            Play play = Play.Run(Play.ToMenu, Press("Down", 3), "Enter", "wait 30", "Enter", "wait 5",
                Call(game => Assert.True(game.borderVisibleFix)), "Down", "Enter", "wait 5", Call(game => Assert.NotNull(game.device)),
                Press("Down", 3), "Enter", "wait 30", InState(GameState.MainMenu),
                Press("Down", 3), "Enter", "wait 30", "Enter", "wait 5", "Escape", "wait 30", InState(GameState.MainMenu),
                Press("Down", 3), "Enter", "wait 30");
            Assert.Contains("Extended viewable area", play.Output);
            foreach (string line in new[] { "Options", "Normal viewable area", "Change storage device", "Back" })
                Assert.Contains(line, play.Screen);
        }

        [Fact]
        public void HelpHasFifteenPagesAndLeavesWithEnterSOrEscape()
        {
            // Fourteen page turns stay in Help, and the fifteenth Enter leaves it. S leaves from
            // page two, and Escape from page one.
            Play play = Play.Run(Play.ToMenu, "Down", "Down", "Enter", "wait 30", Press("Enter\nwait 35", 14), InState(GameState.HelpScreen),
                "Enter", "wait 35", InState(GameState.MainMenu),
                "Down", "Down", "Enter", "wait 30", "Enter", "wait 35", "S", "wait 30", InState(GameState.MainMenu),
                "Down", "Down", "Enter", "wait 30", "Escape", "wait 30", InState(GameState.MainMenu));
            foreach (string page in new[] { "Controls", "This is the shop.", "Save your game by pressing", "The grass above ground",
                "kerosene from running low", "This is the mine entrance.", "getting\nout of the mine", "large open areas",
                "The drill allows", "The pick allows", "The ladder is an item", "The elevator can be built", "The Grab hook",
                "pieces of a blueprint", "Boulders found under ground" })
                Assert.Contains(page, play.Output);
        }

        [Fact]
        public void CreditsShowAndReturnOnEscapeEnterSOrC()
        {
            // Four Downs reach "Credits"; the trailing wait lets the screen open before the next
            // step.
            string credits = Press("Down", 4) + "\nEnter\nwait 30";
            // Credits are closed once each with Escape, Enter, S and C, and opened a final time so
            // the last screen can be checked.
            Play play = Play.Run(Play.ToMenu, credits, InState(GameState.Credits), "Escape", "wait 30", InState(GameState.MainMenu),
                credits, "Enter", "wait 30", InState(GameState.MainMenu), credits, "S", "wait 30", InState(GameState.MainMenu),
                credits, "C", "wait 30", InState(GameState.MainMenu), credits);
            foreach (string line in new[] { "Credits", "Game design / Graphics / Programming:", "   Alex Sample", "Music:",
                "Controller button icons created by Chris aka Pixelwright" })
                Assert.Contains(line, play.Screen);
        }

        [Fact]
        public void TipOpensOnTheFirstStepBelowTheGrassOnce()
        {
            // The tip opens when the player is placed one step below the grass, and Enter closes
            // it. Going back up and down again leaves the state at GameLoop, so this tip only
            // opens once.
            Play play = Play.Run(Play.ToMenu, Play.NewGame, Play.PlaceAt(49, 50), "wait 60", InState(GameState.TutorialScreen),
                "Enter", "wait 30", InState(GameState.GameLoop),
                Play.PlaceAt(45, 49), "wait 30", Play.PlaceAt(49, 50), "wait 60", InState(GameState.GameLoop));
            Assert.Contains("Remember, if you get stuck in the mine press", play.Output);
            Assert.Contains("Depth: 1", play.Screen);
        }

        [Fact]
        public void BarrierTipNamesThePickAndWantsOil()
        {
            // Closes the first-step tip so the barrier tip can open.
            string toBarrier = "Enter\nwait 30";
            // Row 249 is directly above the first ice barrier at row 250.
            Play play = Play.Run(Play.ToMenu, Play.NewGame, Play.PlaceAt(49, 50), "wait 60", toBarrier, Play.PlaceAt(40, 249), "wait 30");
            Assert.Contains("This ice barrier can only be dug by a pick", play.Screen);

            // With the large pick in the bag the tip's wording changes to say the pick can dig the
            // barrier.
            play = Play.Run(Play.ToMenu, Play.NewGame, Play.PlaceAt(49, 50), "wait 60", toBarrier, Call(game => game.player.addItem(Items.PickAxeLarge)),
                Play.PlaceAt(40, 249), "wait 30");
            Assert.Contains("This ice barrier can be dug by your pick.", play.Screen);

            // With the lantern oil driven far below zero no barrier tip opens: the state stays
            // GameLoop, the player falls past row 248, and the barrier is not marked as found.
            play = Play.Run(Play.ToMenu, Play.NewGame, Play.PlaceAt(49, 50), "wait 60", toBarrier, Call(game => game.player.addOil(-100000000)),
                Play.PlaceAt(40, 249), "wait 30", InState(GameState.GameLoop));
            Assert.True(play.Game.player.position.Y > 248 * World.tileSize);
            Assert.False(play.Game.playerFoundBarrier);
        }

        [Fact]
        public void NewGameWithoutTheTrialMapStops()
        {
            // Moves the trial map away so a new game cannot load it; the finally block puts it
            // back even when an assert fails, so later tests still find it.
            string map = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources/trial_map.sav");
            System.IO.File.Move(map, map + ".away");
            try
            {
                Exception e = Assert.Throws<Exception>(() => Play.Run(Play.ToMenu, "Enter", "wait 30"));
                Assert.Equal("Could not load save file.", e.Message);
            }
            finally
            {
                System.IO.File.Move(map + ".away", map);
            }
        }
    }
}
