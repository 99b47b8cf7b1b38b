using System;
using System.Collections.Generic;
using Xunit;

namespace Miner.Tests
{
    /// <summary>
    /// Playing in the mine with the controller (using an item is on its B only): ladders, elevators, boulders,
    /// the grab hook, teleporters, dying, the rescue and the crystal. Spots come from the fixed trial map:
    /// the entrance is the open row 51 at columns 48-50 (dirt below, sky above), with grass under it at row 53.
    /// </summary>
    public class MineObjectTests
    {
        const string PadGame = Play.ToMenuWithPad + "\nPad.A\nwait 60\nPad.Start\nwait 60";
        const string Tip = "Pad.A\nwait 20";
        // the third item in the inventory (after the lantern and the pick), then its first-use tip
        const string EquipThird = "Pad.Y\nwait 30\nPad.DPadRight\nwait 5\nPad.DPadRight\nwait 5\nPad.A\nwait 60\n" + Tip;
        /// <summary>
        /// X held with a direction digs for 90 frames. The idle frames afterwards let the player
        /// settle before the next step.
        /// </summary>
        const string DigDown = "Pad.DPadDown+Pad.X 90\nwait 20";
        /// <summary>
        /// The extra 15 frames of right walk the player into the tile just dug.
        /// </summary>
        const string DigRight = "Pad.DPadRight+Pad.X 90\nPad.DPadRight 15\nwait 20";
        const string Rescue = "Pad.LeftTrigger+Pad.RightTrigger 5\nwait 30";
        // from the entrance: down into row 52, then right to column 51, under the grass of row 51
        static readonly string ToColumn51 = string.Join("\n", Tip, DigDown, DigRight, DigRight);

        static Action<Minor> Give(Items item, int count = 1)
        {
            return game =>
            {
                for (int i = 0; i < count; i++)
                    game.player.addItem(item);
            };
        }

        /// <summary>
        /// getItem gives a slot index, negative when the item is not carried, which counts as none.
        /// </summary>
        static int Count(Minor game, Items item)
        {
            int slot = game.player.getItem(item);
            return slot < 0 ? 0 : game.player.getItems()[slot].count;
        }

        /// <summary>
        /// The row is fractional: a Y of 52.5 tiles gives 52.5, so InRange(row, 52, 53) accepts any
        /// point within row 52.
        /// </summary>
        static float Row(Minor game)
        {
            return game.player.position.Y / World.tileSize;
        }

        [Fact]
        public void LaddersAreBuiltOnlyBelowTheGrassAndAreClimbed()
        {
            // note runs at four points of the play, so the list indexes below follow that order.
            var counts = new List<int>();
            var rows = new List<float>();
            Action<Minor> note = game => { counts.Add(Count(game, Items.Ladder)); rows.Add(Row(game)); };

            Play play = Play.Run(PadGame, Give(Items.Ladder, 2), EquipThird, "Pad.B\nwait 10", note,
                Play.PlaceAt(49, 51), Tip, DigDown, "Pad.B\nwait 10", note,
                "Pad.DPadUp 30\nwait 10", note, "Pad.B\nwait 10", "Pad.DPadUp 60\nwait 10", note);

            // on the surface the ladder stays in the bag; in the mine one is built on the grass of row 53
            Assert.Equal(new[] { 2, 1, 1, 0 }, counts);
            Assert.InRange(rows[1], 52, 53);
            // one ladder lifts the player only to its top, still in the mine
            Assert.InRange(rows[2], 51, 52);
            // the second one, built over a ladder, drops onto it as a ladder, and the player climbs out
            Assert.True(play.Game.player.AboveGround);
            Assert.Contains("Money: $300", play.Screen);
        }

        [Fact]
        public void AnElevatorDigsItsShaftIsRiddenWithTheRightStickAndAFastLandingKills()
        {
            var rows = new List<float>();
            Action<Minor> note = game => rows.Add(Row(game));
            int kept = 0;

            Play play = Play.Run(PadGame, Give(Items.ElevatorMachineShort), EquipThird, "Pad.B\nwait 10",
                (Action<Minor>)(game => kept = Count(game, Items.ElevatorMachineShort)),
                Play.PlaceAt(49, 51), ToColumn51, "Pad.B\nwait 1000", note,
                "Pad.RightStickDown 120\nwait 10", note, "Pad.RightStickUp 120\nwait 10", note,
                "Pad.RightStickDown 240\nwait 10", Play.PlaceAt(51, 56), "wait 60");

            // The elevator is still in the bag after B on the surface, so none was built there.
            Assert.Equal(1, kept);
            Assert.Contains("Move Up & Down", play.Output);
            Assert.InRange(rows[0], 52, 53);
            Assert.True(rows[1] > rows[0] + 10, "the car went down its shaft");
            Assert.InRange(rows[2], 52, 53);
            // Building the elevator in the mine used it up.
            Assert.Equal(0, Count(play.Game, Items.ElevatorMachineShort));
            // dropped into the shaft high above the car, the player hits it too fast
            Assert.Equal(GameState.PlayerUnconsciousMenu, play.Game.getGameState());
            Assert.Contains("You have fallen from a great height.", play.Screen);
        }

        /// <summary>
        /// Digs down column 51 to row 57, beside the rock of (50, 55), opens (50, 57) and steps into it,
        /// moves a little right or not, then digs up under the rock.
        /// </summary>
        static Play DigUnderTheRock(string step)
        {
            // The copper is given just before the rock falls, so the crushing case can show that
            // it is lost.
            return Play.Run(PadGame, Play.PlaceAt(49, 51), ToColumn51, DigDown, DigDown, DigDown,
                "Pad.DPadDown+Pad.X 180\nwait 20", DigDown, Give(Items.CopperOre), "Pad.DPadLeft+Pad.X 90\nwait 20",
                step, "Pad.DPadUp+Pad.X 90\nwait 150");
        }

        [Fact]
        public void ARockFallsWhenUnderminedAndCrushesThePlayerOnlyWithNoRoomToMove()
        {
            // right of the rock's middle: pushed right into the open column 51
            Play play = DigUnderTheRock("Pad.DPadRight 3\nwait 20");
            Assert.Equal(GameState.GameLoop, play.Game.getGameState());
            // The cast truncates, so any X within column 51 gives 51.
            Assert.Equal(51, (int)(play.Game.player.position.X / World.tileSize));
            Assert.InRange(Row(play.Game), 57, 58);

            // left of it: pushed into the dirt of column 49, crushed
            play = DigUnderTheRock("wait 20");
            Assert.Contains("You were hit by a falling boulder.", play.Screen);
            Assert.Contains("Unfortunately the resources you", play.Screen);
            Assert.Equal(-1, play.Game.player.getItem(Items.CopperOre));
            Assert.True(play.Game.player.AboveGround);
        }

        [Fact]
        public void TheGrabHookDrawsThePlayerUpToTheRoofWhereHeHangsUntilHeMoves()
        {
            var rows = new List<float>();
            Action<Minor> note = game => rows.Add(Row(game));

            Play play = Play.Run(PadGame, Give(Items.GrabHookShort), EquipThird, "Pad.B\nwait 30", note,
                // under the open sky of the entrance the chain finds no roof
                Play.PlaceAt(49, 51), Tip, "Pad.B\nwait 60", note,
                // column 51 dug down to row 54, under the grass of row 51
                DigDown, DigRight, DigRight, DigDown, DigDown, note,
                "Pad.B\nwait 30", note, "wait 60", note, "Pad.DPadDown\nwait 40", note,
                // hanging again, the rescue takes him to the surface and the hook lets go at once
                "Pad.B\nwait 30", Rescue, "Pad.A\nwait 60", note);

            Assert.InRange(rows[0], 50, 51);
            Assert.InRange(rows[1], 51, 52);
            Assert.InRange(rows[2], 54, 55);
            // pulled up until his head meets the roof, the bottom of row 51
            Assert.Equal(52, rows[3], 1);
            // Precision 1 rounds both sides to one decimal, so the row must lie between about
            // 51.95 and 52.05. After 60 more frames he still hangs there.
            Assert.Equal(52, rows[4], 1);
            // Pressing down lets go of the hook, and he lands back on the floor of row 54, where
            // he stood before.
            Assert.Equal(rows[2], rows[5], 1);
            Assert.InRange(rows[6], 50, 51);
            Assert.True(play.Game.player.AboveGround);
        }

        [Fact]
        public void ATeleporterTakesThePlayerToTheSurfaceWithHisResources()
        {
            var states = new List<GameState>();
            Action<Minor> note = game => states.Add(game.getGameState());

            Play play = Play.Run(PadGame, Play.PlaceAt(32, 300), Give(Items.CopperOre), "wait 5", Tip, Tip, Tip, Tip,
                "Pad.X\nwait 30", note, "Pad.B\nwait 30", note, "Pad.X\nwait 30", "Pad.A\nwait 60", note);

            Assert.Contains("Use Teleporter", play.Output);
            Assert.Contains("Do you wish to teleport with\nyour resources to the surface?", play.Output);
            // B backs out of the question, A takes him up with the copper, without the unconscious screen
            Assert.Equal(new[] { GameState.TeleporterMenu, GameState.GameLoop, GameState.GameLoop }, states);
            Assert.True(play.Game.player.AboveGround);
            // The teleport keeps the ore, whereas the rescue costs it.
            Assert.Equal(1, Count(play.Game, Items.CopperOre));
            Assert.DoesNotContain("unconscious", play.Output);
        }

        [Fact]
        public void DyingLosesTheResourcesAndWakesUpOnTheSurfaceEvenAfterATeleport()
        {
            var states = new List<GameState>();
            var ore = new List<int>();
            Action<Minor> note = game => { states.Add(game.getGameState()); ore.Add(Count(game, Items.CopperOre)); };

            // teleported up first, then two long falls from the sky onto the grass, the second with an empty lamp
            Play play = Play.Run(PadGame, Play.PlaceAt(32, 300), "wait 5", Tip, Tip, Tip, Tip, "Pad.X\nwait 30", "Pad.A\nwait 60",
                Give(Items.CopperOre), Play.PlaceAt(20, 40), "wait 60", note, "Pad.A\nwait 30", note,
                (Action<Minor>)(game => game.player.addOil(-game.player.getLanternOilMaximum())), Play.PlaceAt(20, 40), "wait 60");

            // The first fall leaves the unconscious screen up, and Pad.A closes it with the game
            // going on at the surface.
            Assert.Equal(new[] { GameState.PlayerUnconsciousMenu, GameState.GameLoop }, states);
            // The ore is already gone while the unconscious screen shows.
            Assert.Equal(new[] { 0, 0 }, ore);
            Assert.Contains("You have fallen from a great height.\nYou have fallen unconscious.", play.Output);
            Assert.Contains("returned to the surface.", play.Output);
            Assert.Contains("You have fallen from a great\nheight in the dark.", play.Screen);
            Assert.True(play.Game.player.AboveGround);
        }

        [Fact]
        public void BothTriggersInTheMineOfferARescueThatCostsTheResources()
        {
            var states = new List<GameState>();
            Action<Minor> note = game => states.Add(game.getGameState());

            Play play = Play.Run(PadGame, Give(Items.CopperOre), Rescue, note, Play.PlaceAt(49, 51), Tip,
                Rescue, note, "Pad.B\nwait 30", note, Rescue, "Pad.A\nwait 60", note);

            // nothing on the surface; in the mine B backs out and A takes him up without his copper
            Assert.Equal(new[] { GameState.GameLoop, GameState.PlayerResetMenu, GameState.GameLoop, GameState.GameLoop }, states);
            Assert.Contains("By waiting for rescue\nyou will lose your mined resources,\nbut return to the surface.", play.Output);
            Assert.True(play.Game.player.AboveGround);
            Assert.Equal(0, Count(play.Game, Items.CopperOre));
            Assert.Contains(play.Game.player.getItems(), item => item.type == Items.PickAxeSmall);
            Assert.DoesNotContain("unconscious", play.Output);
        }

        static Play FindTheCrystal(string choice)
        {
            // The 450 frames let the ending play before Pad.A dismisses it. The choice then picks
            // X, Y or B.
            return Play.Run(PadGame, Play.PlaceAt(32, 1483), "wait 450", "Pad.A\nwait 80", choice, "wait 60");
        }

        [Fact]
        public void TheCrystalPlaysTheEndingAndItsThreeChoicesPayOnce()
        {
            // X: back to the surface
            Play play = FindTheCrystal("Pad.X");
            Assert.Contains("Continue", play.Output);
            Assert.Contains("You have found the largest diamond on earth!", play.Output);
            Assert.Contains("Return to the surface.\n Start a new mine, but retain your items.\n Stay here.", play.Output);
            Assert.True(play.Game.player.AboveGround);
            Assert.True(play.Game.FoundCrystal);
            // This is 10,000,000 for the crystal plus the $300 a new game starts with.
            Assert.Equal(10000300, play.Game.player.getMoney());

            // Y: a new mine, whose crystal can be found again, with the items kept
            play = FindTheCrystal("Pad.Y");
            Assert.True(play.Game.player.AboveGround);
            Assert.False(play.Game.FoundCrystal);
            Assert.Equal(10000300, play.Game.player.getMoney());
            Assert.Contains(play.Game.player.getItems(), item => item.type == Items.PickAxeSmall);

            // B: stays by the crystal, which does not start the ending again
            play = FindTheCrystal("Pad.B");
            Assert.InRange(Row(play.Game), 1483, 1484);
            Assert.NotEqual(GameState.FoundCrystalMenu, play.Game.getGameState());
            // Staying by the crystal pays nothing more than the one reward.
            Assert.Equal(10000300, play.Game.player.getMoney());
        }
    }
}
