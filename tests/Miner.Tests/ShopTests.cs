using System;
using Xunit;

namespace Miner.Tests
{
    /// <summary>The inventory, and buying and selling at the shop.</summary>
    public class ShopTests
    {
        // A new trial game, then a walk left from the start until the HUD shows "Enter Store".
        const string AtShop = Play.ToMenu + "\n" + Play.NewGame + "\nLeft 60\nwait 30";

        /// <summary>
        /// Money is added before the items, and each item is added once per listing, so listing a
        /// Ladder eight times adds it eight times.
        /// </summary>
        static Action<Minor> Give(int money, params Items[] items)
        {
            return game =>
            {
                game.player.increaseMoney(money);
                foreach (Items item in items)
                    game.player.addItem(item);
            };
        }

        /// <summary>
        /// getItem gives a negative index for an item not held, and that counts as zero here.
        /// </summary>
        static int Count(Minor game, Items item)
        {
            int index = game.player.getItem(item);
            return index < 0 ? 0 : game.player.getItems()[index].count;
        }

        [Fact]
        public void InventoryEquipsDigToolsAndItemsButNotABlueprint()
        {
            // The blueprint shows a tip as soon as it is given, so the first step dismisses it
            // before the inventory is opened.
            Play play = Play.Run(AtShop, Give(0, Items.DrillSlow, Items.Ladder, Items.CopperOre, Items.BluePrint_1_1),
                "wait 5\nEnter\nwait 30",                                  // the blueprint tip
                "V\nwait 30\nRight\nRight\nwait 5\nEnter\nwait 30\nEnter\nwait 30", // the drill, then its tip
                "V\nwait 30\nLeft\nLeft\nwait 5\nLeft\nwait 5\nEnter\nwait 30\nEnter\nwait 30", // past the ore to the ladder
                "V\nwait 30\nLeft\nwait 5\nEnter\nwait 30");               // the blueprint is refused

            Assert.Contains("Jump  Inventory  Enter Store", play.Output);
            Assert.Contains("Copper Ore\nValue: $70\n", play.Output);
            Assert.Contains("Can be sold at the store.", play.Output);
            Assert.Equal(Items.DrillSlow, play.Game.player.getCurrentDigItem().type);
            Assert.Equal(Items.Ladder, play.Game.player.getCurrentItem().type);
            Assert.Contains("Inventory", play.Screen);
            Assert.Contains("Blueprint piece 1 / 5", play.Screen);
            Assert.DoesNotContain("Can be equipped.", play.Screen);
        }

        [Fact]
        public void ShopBuysAndUpgradesAndRefillsOnlyWhenMoneyAndNeedAllow()
        {
            Play play = Play.Run(AtShop, Give(5000), "C\nwait 30",
                "Right\nwait 5\nEnter\nwait 5",                 // Ladder $75
                "Left\nLeft\nLeft\nwait 5\nEnter\nwait 5",      // Medium Lantern $4500 replaces the small one
                "Right\nRight\nwait 5\nC\nwait 5",              // Kerosene Refill: auto refill fills the new lantern
                "C\nwait 5\nEnter\nwait 5",                     // full: both refused
                "Right\nRight\nRight\nwait 5\nEnter\nwait 5");  // Long Elevator $10000: too little money

            // 5000 given plus 300 held at the start is 5300. Then 5300 - 75 - 4500 - 30 = 695.
            Assert.Contains("Money: 5300 Shop", play.Output); // no hidden top-up: the trial map's ore is worth more
            Assert.Contains("Auto Refill: $30", play.Output);
            Assert.Contains("Long Elevator", play.Screen);
            Assert.Contains("Money: 695 Shop", play.Screen);
            Player player = play.Game.player;
            Assert.Equal(1, Count(play.Game, Items.Ladder));
            Assert.Equal(-1, player.getItem(Items.LanternSmall));
            Assert.Equal(1, Count(play.Game, Items.LanternMedium));
            // The refill brings the Medium Lantern to 240000 oil, and a second refill on a full
            // lantern is refused.
            Assert.Equal(240000, player.getLanternOilAmount());
            Assert.Equal(-1, player.getItem(Items.ElevatorMachineLong));
        }

        [Fact]
        public void FullBagRefusesNewItemsButTakesAnUpgrade()
        {
            // Eight Ladders and the starting items put the bag at its limit of 10 slots, which the
            // last assertion checks.
            Play play = Play.Run(AtShop, Give(10000, Items.Ladder, Items.Ladder, Items.Ladder, Items.Ladder,
                    Items.Ladder, Items.Ladder, Items.Ladder, Items.Ladder), "C\nwait 30",
                "Right\nwait 5\nEnter\nwait 5",                           // Ladder
                "Right\nRight\nRight\nRight\nwait 5\nEnter\nwait 5",      // Short Grab Hook (a tool of level 0)
                "Right\nRight\nwait 5\nEnter\nwait 5");                   // Cobalt Pick Axe replaces the copper one

            Assert.Equal(8, Count(play.Game, Items.Ladder));
            Assert.Equal(-1, play.Game.player.getItem(Items.GrabHookShort));
            Assert.Equal(-1, play.Game.player.getItem(Items.PickAxeSmall));
            Assert.Equal(1, Count(play.Game, Items.PickAxeMedium));
            // 10000 + 300 - 4000 = 6300. Only the pick upgrade was paid for, since the Ladder and
            // the hook were refused.
            Assert.Equal(6300, play.Game.player.getMoney());
            Assert.Equal(10, play.Game.player.getItemCount());
        }

        [Fact]
        public void CopperDrillNeedsATitaniumPickAndTwoFreeSlotsAndComesWithAFuelTank()
        {
            // This is set by the action that runs between steps, so the money held just after the
            // refused drill can be checked at the end.
            int moneyAfterRefusal = 0;
            Play play = Play.Run(AtShop, Give(110000, Items.BluePrint_1_5, Items.Ladder, Items.Ladder, Items.Ladder,
                    Items.Ladder, Items.Ladder, Items.Ladder, Items.Ladder),
                "wait 5\nEnter\nwait 30\nC\nwait 30",           // the blueprint tip, then the shop
                "Left\nwait 5\nEnter\nwait 5\nEnter\nwait 5",   // Cobalt Pick Axe, then the Titanium one it opens
                "Left\nLeft\nLeft\nwait 5\nEnter\nwait 5",      // Copper Drill at 9 / 10: refused
                (Action<Minor>)(game => moneyAfterRefusal = game.player.getMoney()),
                "Right\nwait 5\nEnter\nwait 5",                 // Small Bag
                "Left\nwait 5\nEnter\nwait 5",                  // Copper Drill
                "Right\nwait 5\nC\nwait 5");                    // Fuel Refill: auto refill

            Player player = play.Game.player;
            // Cobalt Pick Axe 4000, then Titanium 25000. The refused drill costs nothing.
            Assert.Equal(110300 - 4000 - 25000, moneyAfterRefusal);
            Assert.Equal(-1, player.getItem(Items.BluePrint_1_5));
            Assert.Equal(1, Count(play.Game, Items.PickAxeLarge));
            // The Small Bag raises the limit from 10 to 20, leaving room for the drill and its
            // fuel tank.
            Assert.Equal(20, player.getItemMaximum());
            Assert.Equal(1, Count(play.Game, Items.DrillSlow));
            Assert.Equal(1, Count(play.Game, Items.FuelTankSmall));
            Assert.Contains("Auto Refill: $3500", play.Output);
            Assert.Equal(5000, player.getFuelAmount());
            // Small Bag 1200, Copper Drill 35000, fuel refill 3500.
            Assert.Equal(moneyAfterRefusal - 1200 - 35000 - 3500, player.getMoney());
        }

        [Fact]
        public void SellPageSellsOneSellableItemForHalfItsValue()
        {
            // Items are given only after the sell page is open, so the page first shows as empty.
            Play play = Play.Run(AtShop, "C\nwait 30\nDown\nwait 5",
                Give(0, Items.Ladder, Items.CopperOre, Items.CopperOre, Items.GemEmerald),
                "wait 5\nEnter\nwait 5",       // one Copper Ore
                "Right\nwait 5\nEnter\nwait 5", // the Emerald
                "Right\nwait 5\nEnter\nwait 5"); // past the tools and the ladder to the last Copper Ore

            // Output before the first Copper Ore appears is from the page drawn before the items
            // arrived.
            string empty = play.Output.Substring(0, play.Output.IndexOf("Copper Ore", StringComparison.Ordinal));
            Assert.Contains("There are no items to be sold.", empty);
            // 300 + 70 = 370, then + 400 for the Emerald = 770, then + 70 = 840.
            Assert.Contains("Money: 370 Shop", play.Output);
            Assert.Contains("Money: 770 Shop", play.Output);
            Assert.Contains("Money: 840 Shop", play.Screen);
            Assert.Contains("There are no items to be sold.", play.Screen);
            Assert.Equal(1, Count(play.Game, Items.Ladder));

            // Down held for a few frames turns the page once, when it is let go
            play = Play.Run(AtShop, "C\nwait 30\nDown 2\nwait 5");
            Assert.Contains("There are no items to be sold.", play.Screen);
        }

        [Fact]
        public void PadXOnTheSellPageSellsEveryResource()
        {
            Play play = Play.Run(AtShop, Give(0, Items.CopperOre, Items.CopperOre, Items.GemEmerald, Items.Ladder),
                "C\nwait 30\nDown\nwait 5\nPad.X\nwait 5");

            // 70 + 70 + 400 = 540, and 300 + 540 = 840. The Ladder is not a resource, so it stays.
            Assert.Contains("Total resources sold: $ 540", play.Screen);
            Assert.Contains("Money: 840 Shop", play.Screen);
            Assert.Equal(1, Count(play.Game, Items.Ladder));
            Assert.Equal(3, play.Game.player.getItemCount());

            // The X key is held for five frames to be sure it is read, yet it must still sell
            // nothing.
            play = Play.Run(AtShop, Give(0, Items.CopperOre), "C\nwait 30\nDown\nwait 5\nX 5\nwait 5");
            Assert.Equal(1, Count(play.Game, Items.CopperOre)); // the keyboard's X is not sell-all here
        }
    }
}
