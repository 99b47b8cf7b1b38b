/*
 * Plays the trial map with the controller and checks mine play: walking, jumping, digging with
 * pick and drill, ore and blueprint finds, ice barriers, deep pits and lantern oil. Pad steps name
 * buttons joined by "+" and an optional count of frames to hold them, e.g. "Pad.DPadDown+Pad.X 90"
 * holds down and X for 90 frames. Play.PlaceAt moves the player to a tile between steps, and
 * callbacks read or change the game. Mark writes named lines into the output, and After cuts out
 * what was printed between a mark and the next one, so a test can check what appeared at each
 * stage of one run.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Miner.Tests
{
    /// <summary>
    /// Playing in the mine with the controller: walking, jumping, digging with the pick and the drill,
    /// collecting resources and blueprint pieces, the ice barriers and the lantern.
    /// The trial map is solid below the grass except for the mine entrance (columns 48-50 of row 51). A player placed
    /// inside the dirt can dig around it but not move, so to see the player fall a test lets it dig a tile first
    /// and then places it in that tile.
    /// </summary>
    public class MineTests
    {
        // A new trial game with the controller, the player standing on the grass in column 24.
        const string PadGame = Play.ToMenuWithPad + "\nPad.A\nwait 60\nPad.Start\nwait 60";
        /// <summary>
        /// Waits for a tip to open, closes it with A, then gives the game 30 frames to return to
        /// play.
        /// </summary>
        const string CloseTip = "wait 40\nPad.A\nwait 30";
        /// <summary>
        /// Holding down with X for 90 frames digs the tile below and lets the player drop into it.
        /// </summary>
        const string DigDown = "Pad.DPadDown+Pad.X 90\nwait 10";
        /// <summary>
        /// Opens the inventory, one left step moves the selection onto the last item, A equips it,
        /// and its first-use tip is closed.
        /// </summary>
        const string EquipLastItem = "Pad.Y\nwait 30\nPad.DPadLeft\nwait 10\nPad.A\n" + CloseTip;
        /// <summary>
        /// X opens the shop where the player stands, followed by one left press inside it; the
        /// shop's text lands in the output after the preceding mark.
        /// </summary>
        const string OpenShop = "wait 5\nPad.X\nwait 60\nPad.DPadLeft\nwait 10";

        // A call on the game between two steps.
        static Action<Minor> Do(Action<Minor> call)
        {
            // Returns its argument unchanged, giving an untyped lambda the type Action<Minor> so
            // it can sit among the string steps.
            return call;
        }

        /// <summary>
        /// Adds the items in the given order, and a repeated item is added once per repeat, e.g.
        /// four BluePrint_1 give four pieces.
        /// </summary>
        static Action<Minor> Give(params Items[] items)
        {
            return game =>
            {
                foreach (Items item in items)
                    game.player.addItem(item);
            };
        }

        // Writes a mark into the output, so that a test can read what was printed after it.
        static Action<Minor> Mark(string name)
        {
            // The "### " prefix lets After find where each stage's output starts and ends.
            return game => Console.WriteLine("### " + name);
        }

        static string After(Play play, string name)
        {
            // The mark is matched with its newline so "### in" does not match a longer mark such
            // as "### info". Ordinal comparison keeps culture out of it. A mark never printed
            // gives index -1, and Substring then throws.
            string rest = play.Output.Substring(play.Output.IndexOf("### " + name + "\n", StringComparison.Ordinal));
            // Cuts the text at the next mark; with none after it, the rest of the output is
            // returned, e.g. After(play, "lost") runs to the end.
            int end = rest.IndexOf("\n### ", StringComparison.Ordinal);
            return end < 0 ? rest : rest.Substring(0, end);
        }

        static int Row(Minor game)
        {
            // Truncates the top of the player to a tile row.
            return (int)(game.player.position.Y / World.tileSize);
        }

        static int Column(Minor game)
        {
            // Uses the horizontal middle of the player, so a player straddling two tiles counts in
            // the one holding its centre; the int cast applies to the sum, and the division by
            // tileSize is then integer division.
            return (int)(game.player.position.X + game.player.size.X / 2) / World.tileSize;
        }

        [Fact]
        public void WalkIntoTheMineEntranceAndStepUpItsLedge()
        {
            // 290 frames to the right walk into the entrance and open its tip; after it closes,
            // 700 frames to the left carry the player up the ledge and across the surface until a
            // wall stops it.
            Play play = Play.Run(PadGame, "Pad.DPadRight 290", Mark("in"), CloseTip, Mark("out"), "Pad.DPadLeft 30",
                "Pad.DPadLeft 700");

            Assert.Contains("Remember, if you get stuck in the mine press", play.Output);
            Assert.Contains("Depth: 1", After(play, "in"));
            Assert.Contains("Money: $300", After(play, "out"));
            // The border columns are rock on every row: the player stops at column 2 (so the wrap never comes into play).
            Assert.Equal(2, Column(play.Game));
            // Row 50 means the player ends standing on the surface, not inside the mine.
            Assert.Equal(50, Row(play.Game));
        }

        [Fact]
        public void JumpOnlyFromTheFloorAndOncePerPress()
        {
            float floor = 0, top = 0, speedAfterSecondPress = 0;
            bool landed = false;
            // Five frames of A lift the player; two more frames pressed in the air must not start
            // a new jump, and after 40 frames the player should be on the floor again before A is
            // held for 60 frames.
            Play play = Play.Run(PadGame, Do(g => floor = g.player.position.Y), "Pad.A 5", Do(g => top = g.player.position.Y),
                "Pad.A 2", Do(g => speedAfterSecondPress = g.player.velocity.Y), "wait 40", Do(g => landed = g.player.touchingFloor),
                "Pad.A 60");

            // The jump rose more than 32 pixels above the floor.
            Assert.True(top < floor - 32);
            // Upward speed is negative, so a value above -400 means the press in the air gave no
            // fresh jump.
            Assert.True(speedAfterSecondPress > -400, "a press in the air jumped again");
            Assert.True(landed);
            // A held button jumps once: after 61 frames the player is back on the floor, not in a second jump.
            Assert.True(play.Game.player.touchingFloor);
            Assert.InRange(play.Game.player.position.Y, floor - 1, floor + 1);
        }

        [Fact]
        public void PickDigsDirtTheWayLastPressedButNotGrassOrRock()
        {
            int rowAfterDirt = 0, rowAfterGrass = 0, columnAfterLeft = 0;
            // From the entrance, the first dig opens dirt at row 52 and the player drops in. The
            // second hits the grass at row 53 and does nothing. Two frames of left turn the player
            // so X digs left, into column 48. At column 2, X facing left hits the rock border.
            Play play = Play.Run(PadGame, Play.PlaceAt(49, 51), CloseTip,
                DigDown, Do(g => rowAfterDirt = Row(g)),
                DigDown, Do(g => rowAfterGrass = Row(g)),
                "Pad.DPadLeft 2", "Pad.X 90", "Pad.DPadLeft 30", Do(g => columnAfterLeft = Column(g)),
                Play.PlaceAt(2, 50), "Pad.DPadLeft 5", "Pad.X 90", "Pad.DPadLeft 30");

            Assert.Equal(TILE_TYPE.GRASS, Play.TrialTile(49, 53));
            // The player dropped into the dug dirt of row 52.
            Assert.Equal(52, rowAfterDirt);
            // The grass at row 53 was not dug, so the player stays in row 52.
            Assert.Equal(52, rowAfterGrass);
            Assert.Equal(48, columnAfterLeft);
            Assert.Equal(TILE_TYPE.ROCK, Play.TrialTile(1, 50));
            // The rock of column 1 was not dug, so the player stays in column 2.
            Assert.Equal(2, Column(play.Game));
        }

        [Fact]
        public void DirtGetsHarderWithDepth()
        {
            // tileData is static and holds the values for the player's current depth, so each read
            // follows a PlaceAt and one frame's wait.
            float[] hardness = new float[3];
            float strong = 0;
            Play.Run(PadGame,
                Play.PlaceAt(49, 51), "wait 1", Do(g => hardness[0] = Minor.tileData[(int)TILE_TYPE.DIRT_WEAK].maxDamage), CloseTip,
                Play.PlaceAt(40, 200), "wait 1", Do(g => hardness[1] = Minor.tileData[(int)TILE_TYPE.DIRT_WEAK].maxDamage),
                Play.PlaceAt(40, 500), "wait 1", Do(g =>
                {
                    hardness[2] = Minor.tileData[(int)TILE_TYPE.DIRT_WEAK].maxDamage;
                    strong = Minor.tileData[(int)TILE_TYPE.DIRT_STRONG].maxDamage;
                }));

            // Weak dirt's hardness grows from 3 at row 51 to 6 at row 200 and 24 at row 500, where
            // strong dirt needs 72.
            Assert.Equal(new float[] { 3, 6, 24 }, hardness);
            Assert.Equal(72, strong);
        }

        [Fact]
        public void DrillDigsOnlyWithFuelAndBurnsIt()
        {
            int rowWithoutFuel = 0;
            // Without fuel, 60 frames of digging leave the player at row 51. After a tank and a
            // refill are given, 30 frames dig into row 52.
            Play play = Play.Run(PadGame, Give(Items.DrillSlow), Play.PlaceAt(49, 51), CloseTip, Mark("equip"), EquipLastItem,
                "Pad.DPadDown+Pad.X 60", Do(g => rowWithoutFuel = Row(g)),
                Give(Items.FuelTankSmall, Items.FuelRefill), "Pad.DPadDown+Pad.X 30");

            Assert.Contains("it must have fuel in its tank", After(play, "equip"));
            Assert.Equal(Items.DrillSlow, play.Game.player.getCurrentDigItem().type);
            Assert.Equal(51, rowWithoutFuel);
            Assert.Equal(52, Row(play.Game));
            // Some fuel was burnt, and some is left.
            Assert.InRange(play.Game.player.getFuelAmount(), 1, 4990);
        }

        [Fact]
        public void DiggingAnOreFloatsItsNameUpAndPutsItInTheBag()
        {
            // The medium pick digs the ruby at (40, 53) beneath the player; the marks split what
            // was printed at the find from what is left 200 frames later.
            Play play = Play.Run(PadGame, Give(Items.PickAxeMedium), Play.PlaceAt(40, 52), CloseTip,
                Mark("ruby"), "Pad.DPadDown+Pad.X 400", "wait 5", Mark("later"), "wait 200");

            Assert.Equal(TILE_TYPE.GEM_RUBY, Play.TrialTile(40, 53));
            string dug = After(play, "ruby");
            Assert.Contains("Ruby", dug);
            Assert.Contains("New resource found", dug);
            // The count of carried items includes the ruby just dug.
            Assert.Contains("Carrying: 3 / 10", dug);
            Assert.NotEqual(-1, play.Game.player.getItem(Items.GemRuby));
            // The floating texts fade and are gone after their time.
            Assert.DoesNotContain("Ruby", play.Screen);
            Assert.DoesNotContain("New resource found", play.Screen);
        }

        [Fact]
        public void OnlyTheFirstOreOfAKindIsNewAndAFullBagLosesTheFind()
        {
            // Six tin ores fill the bag to 8 of 10. The first copper makes 9 and is new. The
            // second makes 10 and is not new, which triggers the full-bag warning. The third finds
            // no room and is lost.
            const string DigOre = "Pad.DPadDown+Pad.X 80\nwait 20";
            Play play = Play.Run(PadGame, Give(Items.PickAxeMedium, Items.TinOre, Items.TinOre, Items.TinOre, Items.TinOre,
                Items.TinOre, Items.TinOre), Play.PlaceAt(38, 53), CloseTip,
                Mark("first"), DigOre, "wait 200",
                Mark("second"), Play.PlaceAt(45, 53), DigOre, "wait 200",
                Mark("lost"), Play.PlaceAt(27, 53), DigOre);

            foreach (int column in new[] { 38, 45, 27 })
                Assert.Equal(TILE_TYPE.COPPER, Play.TrialTile(column, 54));
            Assert.Contains("New resource found", After(play, "first"));
            Assert.Contains("Carrying: 9 / 10", After(play, "first"));
            string second = After(play, "second");
            Assert.Contains("Copper Ore", second);
            Assert.DoesNotContain("New resource found", second);
            Assert.Contains("Warning: Your inventory is now full", second);
            string lost = After(play, "lost");
            Assert.Contains("Inventory full", lost);
            Assert.DoesNotContain("Copper Ore", lost);
            // Two coppers made it into the bag, in one slot with count 2, and the bag holds its
            // limit of 10.
            Assert.Equal(2, play.Game.player.getItems()[play.Game.player.getItem(Items.CopperOre)].count);
            Assert.Equal(10, play.Game.player.getItemCount());
        }

        [Fact]
        public void DiggingABlueprintPieceAddsItToTheSet()
        {
            // The first piece of the first blueprint lies at (43, 53), directly below the placed
            // player.
            Play play = Play.Run(PadGame, Play.PlaceAt(43, 52), CloseTip, "Pad.DPadDown+Pad.X 50", "wait 20");

            Assert.Equal(TILE_TYPE.BLUE_PRINT_1_1, Play.TrialTile(43, 53));
            Assert.Contains("Blueprint piece", play.Screen);
            Assert.Contains("You have found part of a blueprint for an", play.Screen);
            int piece = play.Game.player.getItem(Items.BluePrint_1_1);
            Assert.Equal("Blueprint piece 1 / 5", play.Game.player.getItems()[piece].name);
        }

        [Fact]
        public void AFullBlueprintAndTheCobaltPickBringTheTitaniumPickToTheShop()
        {
            // Four pieces given, the fifth dug; the shop is visited before and after.
            const string DigPiece = "Pad.DPadDown+Pad.X 50";
            // Four pieces given plus the dug fifth complete the blueprint. The first run also owns
            // the cobalt (medium) pick; the second does not.
            Action<Minor> fourPieces = Give(Items.BluePrint_1, Items.BluePrint_1, Items.BluePrint_1, Items.BluePrint_1);
            // Column 16 of row 50 is where OpenShop opens the shop. B closes it before the player
            // is placed at the piece.
            Play cobalt = Play.Run(PadGame, Give(Items.PickAxeMedium), fourPieces, Play.PlaceAt(16, 50), Mark("before"), OpenShop,
                Mark("dig"), "Pad.B\nwait 30", Play.PlaceAt(43, 52), CloseTip, DigPiece, Mark("tip"), CloseTip,
                Play.PlaceAt(16, 50), Mark("after"), OpenShop);
            // Without the cobalt pick the completed blueprint only tells the player to buy one,
            // and the shop keeps the titanium pick out of its list.
            Play copper = Play.Run(PadGame, fourPieces, Play.PlaceAt(43, 52), CloseTip, DigPiece, Mark("tip"), CloseTip,
                Play.PlaceAt(16, 50), Mark("after"), OpenShop);

            Assert.Contains("Shop", After(cobalt, "before"));
            Assert.DoesNotContain("Titanium Pick Axe", After(cobalt, "before"));
            Assert.Contains("The Titanium Pick Axe is now available in the shop,", After(cobalt, "tip"));
            Assert.Contains("Titanium Pick Axe", After(cobalt, "after"));
            Assert.NotEqual(-1, cobalt.Game.player.getItem(Items.BluePrint_1_5));
            Assert.Contains("When you purchase a Cobalt Pick Axe then", After(copper, "tip"));
            Assert.Contains("Cobalt Pick Axe", After(copper, "after"));
            Assert.DoesNotContain("Titanium Pick Axe", After(copper, "after"));
        }

        // Places the player two rows above an ice barrier, digs the tile below, steps into it and digs down again.
        static Play DigAtBarrier(int barrier, Action<Minor> give, string equip, int tips)
        {
            // Repeats CloseTip once per expected tip, e.g. tips = 2 gives two closings.
            string closeTips = CloseTip;
            for (int i = 1; i < tips; i++)
                closeTips += "\n" + CloseTip;
            // The mark comes before the tips close, so After(play, "tip") holds their text. The
            // player is placed back into the tile it just dug because, placed straight into dirt,
            // it could dig but not move; then it digs down into the barrier row.
            return Play.Run(PadGame, give, equip, Play.PlaceAt(40, barrier - 2), Mark("tip"), closeTips,
                "Pad.DPadDown+Pad.X 40", "wait 10", Play.PlaceAt(40, barrier - 1), "Pad.DPadDown+Pad.X 40", "wait 10");
        }

        [Fact]
        public void OnlyATitaniumPickDigsThroughTheFirstIceBarrier()
        {
            // The cobalt pick replaces the copper one, the titanium pick the cobalt one, as in the shop.
            Play titanium = DigAtBarrier(250, Give(Items.PickAxeMedium, Items.PickAxeLarge), "", 2);
            Play cobalt = DigAtBarrier(250, Give(Items.PickAxeMedium), "", 2);

            Assert.Equal(TILE_TYPE.BARRIER_1, Play.TrialTile(40, 250));
            Assert.Contains("This ice barrier can be dug by your pick.", After(titanium, "tip"));
            Assert.True(Row(titanium.Game) >= 250, "the titanium pick did not dig through");
            Assert.Contains("This ice barrier can only be dug by a pick", After(cobalt, "tip"));
            // The cobalt pick leaves the player above the barrier, in row 249.
            Assert.Equal(249, Row(cobalt.Game));
        }

        [Fact]
        public void OnlyATitaniumDrillDigsThroughTheSecondIceBarrier()
        {
            // At row 598 five tips open: both barriers, the mine, the pits and the teleporter.
            Play titanium = DigAtBarrier(600, Give(Items.FuelTankSmall, Items.FuelRefill, Items.DrillFast), EquipLastItem, 5);
            Play cobalt = DigAtBarrier(600, Give(Items.FuelTankSmall, Items.FuelRefill, Items.DrillMedium), EquipLastItem, 5);

            Assert.Equal(TILE_TYPE.BARRIER_2, Play.TrialTile(40, 600));
            Assert.Contains("This ice barrier can be dug with your drill.", After(titanium, "tip"));
            Assert.True(Row(titanium.Game) >= 600, "the titanium drill did not dig through");
            Assert.Contains("drill made of titanium.", After(cobalt, "tip"));
            // The cobalt drill leaves the player above the second barrier, in row 599.
            Assert.Equal(599, Row(cobalt.Game));
        }

        [Fact]
        public void ANewMineHasDeathPitsInItsDeepLayers()
        {
            int pits = 0;
            Play.Run(Play.ToMenu, Do(game =>
            {
                // Builds a separate new world from inside a running game's callback, without
                // touching the game's own map; getTile takes pixel coordinates, hence the
                // multiplication by tileSize.
                World world = new World(Minor.worldWidth, Minor.worldHeight);
                world.newMap(new System.Collections.Generic.List<Scenery>());
                for (int y = 300; y < Minor.worldHeight; y++)
                    for (int x = 0; x < Minor.worldWidth; x++)
                        if (world.getTile(x * World.tileSize, y * World.tileSize) == TILE_TYPE.EMPTY_UNKNOWN)
                            pits++;
            }));
            // At least one unknown-empty tile below row 300 counts as a pit.
            Assert.True(pits > 0);
        }

        [Fact]
        public void LanternOilDrainsBelowGroundAndWithoutOilTheLightIsGone()
        {
            int oilOnGrass = 0, oilInMine = 0;
            float lightInMine = 0;
            // ContentManager hands back its cached effect for the same asset, so this reads the
            // "size" parameter the game itself draws the lantern light with.
            Func<Minor, float> light = g => g.Content.Load<Effect>("shaders/lantern").Parameters["size"].GetValueSingle();
            // Sixty frames on the grass leave the oil full. Sixty frames in the mine must burn
            // more than 900, and the 7500-frame wait that follows empties it.
            Play play = Play.Run(PadGame, "wait 60", Do(g => oilOnGrass = g.player.getLanternOilAmount()),
                Play.PlaceAt(49, 51), CloseTip, "wait 60", Do(g =>
                {
                    oilInMine = g.player.getLanternOilAmount();
                    lightInMine = light(g);
                }), "wait 7500");

            // The lantern starts full at 120000 and does not drain above ground.
            Assert.Equal(120000, oilOnGrass);
            Assert.True(oilInMine < 120000 - 900);
            Assert.True(lightInMine > 0);
            Assert.Equal(0, play.Game.player.getLanternOilAmount());
            // With the oil gone, the light's size drops to zero.
            Assert.Equal(0, light(play.Game));
        }
    }
}
