/*
 * Builds the game's item catalogue. The constructor maps an Items value to a fixed price, name,
 * description, usage, tier level and category. Static lookups give each tier's number, such as
 * lantern reach, tank or bag capacity, dig rate, elevator depth and hook length. LoadContent fills
 * a static texture table, indexed by the Items value, that the constructor reads, so it must run
 * first or image stays null. Some constructor branches call a lookup to build their description,
 * and each lookup constructs an Item to classify a value it does not list, so the two call each
 * other.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.XPath;

namespace Miner
{
    /// <summary>
    /// One item of a given type. Every field is public and mutable, so callers may change any of
    /// them after construction. Here only the constructor writes them, and count is always set to
    /// 1.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// getLanternCapacity returns this constant as the small lantern's capacity, so changing it
        /// changes that tier too. The larger lantern tiers are fixed literals, and the medium one's
        /// 240000 is exactly twice this value.
        /// </summary>
        public const int oilRefillAmount = 120000;
        /// <summary>
        /// getFuelCapacity returns this constant as the small fuel tank's capacity, so changing it
        /// changes that tank as well. The medium tank's 10000 is a separate literal and does not
        /// follow it.
        /// </summary>
        public const int fuelRefillAmount = 5000;
        /// <summary>
        /// Reference to the texture stored in itemTextures for this type, copied at construction.
        /// It is null if LoadContent had not run when the item was built, and it does not update if
        /// LoadContent runs later.
        /// </summary>
        public Texture2D image;
        /// <summary>
        /// Set per type in the constructor. It ranges from 0 for every blueprint item up to
        /// 10000000 for the colossal drill and the colossal lantern.
        /// </summary>
        public int value;
        public string name;
        /// <summary>
        /// The Items value this instance was built from; its integer value is also the itemTextures
        /// index for image.
        /// </summary>
        public Items type;
        public int count;
        public string description;
        /// <summary>
        /// Grouped by category in the constructor. Drills, jack hammers, pick axes, grab hooks and
        /// the teleporter use EquipToUseFuel. Fuel tanks and lanterns use EquipToUse. Refills, bags
        /// and the two unnumbered blueprints use InstantUse. Ladder and elevators use EquipToBuild,
        /// resources use EquipToSell, and numbered blueprints use AlwaysEquipped.
        /// </summary>
        public ItemUse usage;
        /// <summary>
        /// -1 for items without tiers: resources, refills, ladder, elevators and blueprints.
        /// Drills, pick axes, grab hooks, fuel tanks, lanterns and bags run 0 to 5, jack hammers 0
        /// to 2, and the teleporter is 0.
        /// </summary>
        public int level;
        /// <summary>
        /// Category that every static lookup reads from a throwaway Item. It lets a lookup tell an
        /// unlisted member of its own category, which throws, from an unrelated type, which gets
        /// the default.
        /// </summary>
        public ItemType itemType;
        /// <summary>
        /// (int)type must be below 128, the length of itemTextures, or the first statement throws
        /// IndexOutOfRangeException. Each branch below tests equality, fills every field and
        /// returns, so exactly one runs and their order does not matter. A type with no branch,
        /// Items.None included, falls through to the NotSupportedException at the end.
        /// </summary>
        public Item(Items type)
        {
            // Reads the slot that LoadContent filled. Types that LoadContent loads from the same
            // asset end up with the same Texture2D instance.
            image = itemTextures[(int)type];
            this.type = type;
            // Every new item starts with a count of 1, whatever its type.
            this.count = 1;
            this.level = 0;


            // Drill tiers DrillSlow to DrillColossal set level 0 to 5. getDrillDigRate returns
            // their rates in the same order, from 80 up to 450.
            if (type == Items.DrillSlow)
            {
                value = 35000;
                name = "Copper Drill";
                // Descriptions embed their own \n breaks, so the text appears broken exactly where
                // the literal puts \n. No wrapping is done in this class.
                description = "Quick and continous digging, but it\nrequires fuel to run.\nEngine: 50 NX - A";
                usage = ItemUse.EquipToUseFuel;
                level = 0;
                itemType = ItemType.Drill;
                return;
            }
            if (type == Items.DrillMedium)
            {
                value = 100000;
                name = "Cobalt Drill";
                description = "Quick and continous digging, but it\nrequires fuel to run.\nEngine: 50 NX - B";
                usage = ItemUse.EquipToUseFuel;
                level = 1;
                itemType = ItemType.Drill;
                return;
            }
            if (type == Items.DrillFast)
            {
                value = 500000;
                name = "Titanium Drill";
                description = "Quick and continous digging, but it\nrequires fuel to run.\nEngine: 100 NX - F";
                usage = ItemUse.EquipToUseFuel;
                level = 2;
                itemType = ItemType.Drill;
                return;
            }
            if (type == Items.DrillLaser)
            {
                value = 1500000;
                name = "Incediolite Drill";
                description = "Quick and continous digging, but it\nrequires fuel to run.\nEngine: 150 NX - Z";
                usage = ItemUse.EquipToUseFuel;
                level = 3;
                itemType = ItemType.Drill;
                return;
            }
            if (type == Items.DrillGigantic)
            {
                value = 3500000;
                name = "Horrorlite Drill";
                description = "Quick and continous digging, but it\nrequires fuel to run.\nEngine: 500 GX";
                usage = ItemUse.EquipToUseFuel;
                level = 4;
                itemType = ItemType.Drill;
                return;
            }
            if (type == Items.DrillColossal)
            {
                value = 10000000;
                name = "Infernal Drill";
                description = "Quick and continous digging, but it\nrequires fuel to run.\nEngine: 1000 GX";
                usage = ItemUse.EquipToUseFuel;
                level = 5;
                itemType = ItemType.Drill;
                return;
            }
            // Every resource branch shares EquipToSell, level -1 and ItemType.Resource; only
            // value, name and description differ. The branches are not in value order; for
            // example, GoldSmall at 7000 sits between the 40 crystal and the 140 copper ore.
            if (type == Items.GemSmall)
            {
                value = 20;
                name = "Small Crystal";
                description = "TODO";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.GemLarge)
            {
                value = 40;
                name = "Large Crystal";
                description = "TODO";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.GoldSmall)
            {
                value = 7000;
                name = "Small Gold Nugget";
                description = "A pure deep yellow gold nugget.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.CopperOre)
            {
                value = 140;
                name = "Copper Ore";
                description = "Cheap barely sellable copper used \nto create cheap drills and equipment.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.TinOre)
            {
                value = 400;
                name = "Tin Ore";
                description = "It looks dull and like a old piece \nof metal needing to be buffed.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.GemEmerald)
            {
                value = 800;
                name = "Emerald";
                description = "It eminates a faint green glow of \nlight..";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.IronOre)
            {
                value = 1000;
                name = "Iron Ore";
                description = "Iron the metal of an age highly useful and common \nin tools such as hammers or nails.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.CobaltOre)
            {
                value = 1500;
                name = "Cobalt Ore";
                description = "As you hold and look at the cobalt \nyou see purple sparkles shimmering in \nthe light from your lamp.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.SilverOre)
            {
                value = 4000;
                name = "Silver";
                description = "Pure as it can come the silver radiates \nlight from  it as if it has been \nbuffed and polished.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.GemRuby)
            {
                value = 6000;
                name = "Ruby";
                description = "As you look deeper into the crystal \nyou can see yourself in a blood red \nreflection.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.TitaniumOre)
            {
                value = 10000;
                name = "Titanium Ore";
                description = "Hard as it can come unmalleable to \nany type of physical manipulation.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.GemSaphire)
            {
                value = 20000;
                name = "Sapphire";
                description = "Blue as the sky itself the sapphire \nsparkles and gleams.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.AuroraliteOre)
            {
                value = 25000;
                name = "Auroralite Ore";
                description = "The glossy almost unatural blue \nof the ore causes you\nto be dazed in its brilliance.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.GemDiamond)
            {
                value = 40000;
                name = "Diamond";
                description = "Untainted as when it first came \nfrom the rock, this diamond can\nbe cut to perfection.\n.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.IncedioliteOre)
            {
                value = 50000;
                name = "Incediolite Ore";
                description = "Toxic green in its appearence \nglowing and pulsing as if it has been disturbed \nfrom long rest.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.HorrorliteOre)
            {
                value = 70000;
                name = "Horrorlite Ore";
                description = "A deep blood red clearly shows where\nthis metal found its name.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.MytholiteOre)
            {
                value = 110000;
                name = "Mytholite Ore";
                description = "A cool blue metal with incredible properties\nthat live up to its name.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.ToxiumOre)
            {
                value = 200000;
                name = "Toxium Ore";
                description = "Dangerous to touch, but when handled correctly\nthis strange ore has useful properties.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.RoyaliteOre)
            {
                value = 250000;
                name = "Royalite Ore";
                description = "A deep royal blue metal, soft to\ntouch and valuable beyond measure.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            if (type == Items.InfernaliteOre)
            {
                value = 500000;
                name = "Infernalite Ore";
                description = "The rarest of all metals,\nsharp and jagged out of the ground.";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            // GoldLarge is listed after the rarest ores. Branch order has no effect, since each
            // branch matches on equality and returns.
            if (type == Items.GoldLarge)
            {
                value = 30000;
                name = "Large Gold Nugget";
                description = "TODO";
                usage = ItemUse.EquipToSell;
                level = -1;
                itemType = ItemType.Resource;
                return;
            }
            // The ladder is the only item with ItemType.Ladder. Like the elevators, it uses
            // EquipToBuild and has no tier.
            if (type == Items.Ladder)
            {
                value = 75;
                name = "Ladder";
                description = "When built inside the mine ladders allow\nyou to freely climb up or down.";
                usage = ItemUse.EquipToBuild;
                level = -1;
                itemType = ItemType.Ladder;
                return;
            }
            if (type == Items.ElevatorMachineShort)
            {
                value = 2000;
                name = "Short Elevator";
                // getElevatorLength lists ElevatorMachineShort and returns 30 before it would
                // build an Item, so the text ends "Maximum depth is 30.". If an elevator branch
                // called it for a type missing from that table, the lookup would construct this
                // type again. That construction would call the lookup again, and the two would
                // recurse until the stack overflows.
                description = "When built it will create an elevator shaft.\nMaximum depth is " + getElevatorLength(type) + ".";
                usage = ItemUse.EquipToBuild;
                level = -1;
                itemType = ItemType.Elevator;
                return;
            }
            if (type == Items.ElevatorMachineLong)
            {
                value = 10000;
                name = "Long Elevator";
                // Traced the same way as the short elevator, the long elevator's text ends
                // "Maximum depth is 100.".
                description = "When built it will create an elevator shaft.\nMaximum depth is " + getElevatorLength(type) + ".";
                usage = ItemUse.EquipToBuild;
                level = -1;
                itemType = ItemType.Elevator;
                return;
            }
            // Fuel tank levels 0 to 5 follow the order of getFuelCapacity, which returns 5000,
            // 10000, 15000, 20000, 30000 and 40000.
            if (type == Items.FuelTankSmall)
            {
                value = 20000;
                name = "Small Fuel Tank";
                description = "Holds a small amount of fuel for the\ndrill to run on.";
                usage = ItemUse.EquipToUse;
                level = 0;
                itemType = ItemType.FuelTank;
                return;
            }
            if (type == Items.FuelTankMedium)
            {
                value = 70000;
                name = "Medium Fuel Tank";
                description = "Holds a medium amount of fuel for the\ndrill to run on.";
                usage = ItemUse.EquipToUse;
                level = 1;
                itemType = ItemType.FuelTank;
                return;
            }
            if (type == Items.FuelTankLarge)
            {
                value = 375000;
                name = "Large Fuel Tank";
                description = "Holds a large amount of fuel for the\ndrill to run on.";
                usage = ItemUse.EquipToUse;
                level = 2;
                itemType = ItemType.FuelTank;
                return;
            }
            if (type == Items.FuelTankHuge)
            {
                value = 1000000;
                name = "Huge Fuel Tank";
                description = "Holds a huge amount of fuel for the\ndrill to run on.";
                usage = ItemUse.EquipToUse;
                level = 3;
                itemType = ItemType.FuelTank;
                return;
            }
            if (type == Items.FuelTankGigantic)
            {
                value = 1500000;
                name = "Gigantic Fuel Tank";
                description = "Holds a gigantic amount of fuel for the\ndrill to run on.";
                usage = ItemUse.EquipToUse;
                level = 4;
                itemType = ItemType.FuelTank;
                return;
            }
            if (type == Items.FuelTankColossal)
            {
                value = 5000000;
                name = "Colossal Fuel Tank";
                description = "Holds a colossal amount of fuel for the\ndrill to run on.";
                usage = ItemUse.EquipToUse;
                level = 5;
                itemType = ItemType.FuelTank;
                return;
            }
            // Jack hammers have only three tiers, level 0 to 2, and none of the lookups lists
            // them. Each lookup therefore builds an Item for a jack hammer value and returns its
            // default.
            if (type == Items.JackHammerSlow)
            {
                value = 600;
                name = "Jack Hammer - TX 80";
                description = "Digs downward quickly.";
                level = 0;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.JackHammer;
                return;
            }
            if (type == Items.JackHammerMedium)
            {
                value = 1800;
                name = "Jack Hammer - TX 90";
                description = "Digs downward quickly.";
                level = 1;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.JackHammer;
                return;
            }
            if (type == Items.JackHammerFast)
            {
                value = 3000;
                name = "Jack Hammer - TX 101";
                description = "Digs downward quickly.";
                level = 2;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.JackHammer;
                return;
            }
            // Pick axe levels 0 to 5 match getPickDigRate's rates: 75, 300, 700, 1100, 1500 and
            // 2200, before any trial-mode scaling.
            if (type == Items.PickAxeSmall)
            {
                value = 500;
                name = "Copper Pick Axe";
                description = "Digs with a small amount of force.";
                level = 0;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.PickAxe;
                return;
            }
            if (type == Items.PickAxeMedium)
            {
                value = 4000;
                name = "Cobalt Pick Axe";
                description = "Digs with a medium amount of force.";
                level = 1;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.PickAxe;
                return;
            }
            if (type == Items.PickAxeLarge)
            {
                value = 25000;
                name = "Titanium Pick Axe";
                description = "Digs with a large amount of force.";
                level = 2;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.PickAxe;
                return;
            }
            if (type == Items.PickAxeHuge)
            {
                value = 150000;
                name = "Incediolite Pick Axe";
                description = "Digs with a huge amount of force.";
                level = 3;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.PickAxe;
                return;
            }
            if (type == Items.PickAxeGigantic)
            {
                value = 500000;
                name = "Horrorlite Pick Axe";
                description = "Digs with a gigantic amount of force.";
                level = 4;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.PickAxe;
                return;
            }
            if (type == Items.PickAxeColossal)
            {
                value = 1500000;
                name = "Infernal Pick Axe";
                description = "Digs with a monsterous amount of force.";
                level = 5;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.PickAxe;
                return;
            }
            if (type == Items.GrabHookShort)
            {
                value = 2500;
                name = "Short Grab Hook";
                // getGrabHookLength(GrabHookShort) returns 3, so the text ends "Maximum reach is 3
                // metres.". The later hook tiers read 4, 5, 7, 10 and 20. As with the elevators,
                // the lookup must list a type before its branch here calls it.
                description = "Shoots directly up,\nand drags you toward the roof.\nMaximum reach is " + getGrabHookLength(type) + " metres.";
                level = 0;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.GrabHook;
                return;
            }
            if (type == Items.GrabHookMedium)
            {
                value = 25000;
                name = "Medium Grab Hook";
                description = "Shoots directly up,\nand drags you toward the roof.\nMaximum reach is " + getGrabHookLength(type) + " metres.";
                level = 1;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.GrabHook;
                return;
            }
            if (type == Items.GrabHookLarge)
            {
                value = 85000;
                name = "Long Grab Hook";
                description = "Shoots directly up,\nand drags you toward the roof.\nMaximum reach is " + getGrabHookLength(type) + " metres.";
                level = 2;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.GrabHook;
                return;
            }
            if (type == Items.GrabHookHuge)
            {
                value = 200000;
                name = "Super Grab Hook";
                description = "Shoots directly up,\nand drags you toward the roof.\nMaximum reach is " + getGrabHookLength(type) + " metres.";
                level = 3;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.GrabHook;
                return;
            }
            if (type == Items.GrabHookGigantic)
            {
                value = 1000000;
                name = "Super Dooper Grab Hook";
                description = "Shoots directly up,\nand drags you toward the roof.\nMaximum reach is " + getGrabHookLength(type) + " metres.";
                level = 4;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.GrabHook;
                return;
            }
            if (type == Items.GrabHookColossal)
            {
                value = 2500000;
                name = "Super Dooper Wooper Hook";
                description = "Shoots directly up,\nand drags you toward the roof.\nMaximum reach is " + getGrabHookLength(type) + " metres.";
                level = 5;
                usage = ItemUse.EquipToUseFuel;
                itemType = ItemType.GrabHook;
                return;
            }
            // Both refills use InstantUse, level -1 and ItemType.Refill. They differ only in value
            // (30 against 3500), name and description.
            if (type == Items.OilRefill)
            {
                value = 30;
                name = "Kerosene Refill";
                description = "Refills your lantern.";
                usage = ItemUse.InstantUse;
                level = -1;
                itemType = ItemType.Refill;
                return;
            }
            if (type == Items.FuelRefill)
            {
                value = 3500;
                name = "Fuel Refill";
                description = "Refills your drills fuel tank.";
                usage = ItemUse.InstantUse;
                level = -1;
                itemType = ItemType.Refill;
                return;
            }
            if (type == Items.BagSmall)
            {
                value = 1200;
                name = "Small Bag";
                // getBagCapacity(BagSmall) returns 20, so the text reads "Increases your storage
                // capacity to hold\n20 items.". The larger bags give 30, 40, 60, 80 and 120.
                description = "Increases your storage capacity to hold\n" + getBagCapacity(type) + " items.";
                usage = ItemUse.InstantUse;
                level = 0;
                itemType = ItemType.Bag;
                return;
            }
            if (type == Items.BagMedium)
            {
                value = 10000;
                name = "Medium Bag";
                description = "Increases your storage capacity to hold\n" + getBagCapacity(type) + " items.";
                usage = ItemUse.InstantUse;
                level = 1;
                itemType = ItemType.Bag;
                return;
            }
            if (type == Items.BagLarge)
            {
                value = 50000;
                name = "Large Bag";
                description = "Increases your storage capacity to hold\n" + getBagCapacity(type) + " items.";
                usage = ItemUse.InstantUse;
                level = 2;
                itemType = ItemType.Bag;
                return;
            }
            if (type == Items.BagHuge)
            {
                value = 100000;
                name = "Huge Bag";
                description = "Increases your storage capacity to hold\n" + getBagCapacity(type) + " items.";
                usage = ItemUse.InstantUse;
                level = 3;
                itemType = ItemType.Bag;
                return;
            }
            if (type == Items.BagGigantic)
            {
                value = 700000;
                name = "Gigantic Bag";
                description = "Increases your storage capacity to hold\n" + getBagCapacity(type) + " items.";
                usage = ItemUse.InstantUse;
                level = 4;
                itemType = ItemType.Bag;
                return;
            }
            if (type == Items.BagColossal)
            {
                value = 3000000;
                name = "Colossal Bag";
                description = "Increases your storage capacity to hold\n" + getBagCapacity(type) + " items.";
                usage = ItemUse.InstantUse;
                level = 5;
                itemType = ItemType.Bag;
                return;
            }
            // Lantern levels 0 to 5 follow getLanternDistance's 2 to 7 and getLanternCapacity's
            // 120000 to 2400000, in the same order.
            if (type == Items.LanternSmall)
            {
                value = 750;
                name = "Small Lantern";
                description = "Shows a small area of the mine near you.\nRuns on kerosene.";
                usage = ItemUse.EquipToUse;
                level = 0;
                itemType = ItemType.Lantern;
                return;
            }
            if (type == Items.LanternMedium)
            {
                value = 4500;
                name = "Medium Lantern";
                description = "Shows a medium area of the mine near you.\nRuns on kerosene.";
                usage = ItemUse.EquipToUse;
                level = 1;
                itemType = ItemType.Lantern;
                return;
            }
            if (type == Items.LanternLarge)
            {
                value = 35000;
                name = "Large Lantern";
                description = "Shows a large area of the mine near you.\nRuns on kerosene.";
                usage = ItemUse.EquipToUse;
                level = 2;
                itemType = ItemType.Lantern;
                return;
            }
            if (type == Items.LanternHuge)
            {
                value = 1000000;
                name = "Huge Lantern";
                description = "Shows a huge area of the mine near you.\nRuns on kerosene.";
                usage = ItemUse.EquipToUse;
                level = 3;
                itemType = ItemType.Lantern;
                return;
            }
            if (type == Items.LanternGigantic)
            {
                value = 3000000;
                name = "Gigantic Lantern";
                description = "Shows a gigantic area of the mine near you.\nRuns on kerosene.";
                usage = ItemUse.EquipToUse;
                level = 4;
                itemType = ItemType.Lantern;
                return;
            }
            if (type == Items.LanternColossal)
            {
                value = 10000000;
                name = "Colossal Lantern";
                description = "Shows a colossal area of the mine near you.\nRuns on kerosene.";
                usage = ItemUse.EquipToUse;
                level = 5;
                itemType = ItemType.Lantern;
                return;
            }
            // The teleporter has a single tier, level 0, and shares EquipToUseFuel with the
            // digging tools. None of the lookups lists it, so each lookup returns its default for
            // it.
            if (type == Items.Teleporter)
            {
                value = 10000;
                name = "Teleporter";
                description = "Transports you back to the surface\nbut requires a sacrifice for each use.";
                usage = ItemUse.EquipToUseFuel;
                level = 0;
                itemType = ItemType.Teleporter;
                return;
            }
            // Numbered blueprint items are worth 0 and use AlwaysEquipped. _1_1 to _1_5 describe a
            // tool and _2_1 to _2_5 a machine. The piece count lives only in the name text;
            // nothing in this class links one piece to the next.
            if (type == Items.BluePrint_1_1)
            {
                value = 0;
                name = "Blueprint piece 1 / 5";
                description = "Blueprint piece for a new tool.";
                usage = ItemUse.AlwaysEquipped;
                level = -1;
                itemType = ItemType.BluePrint;
                return;
            }
            if (type == Items.BluePrint_1_2)
            {
                value = 0;
                name = "Blueprint pieces 2 / 5";
                description = "Blueprint pieces for a new tool.";
                usage = ItemUse.AlwaysEquipped;
                level = -1;
                itemType = ItemType.BluePrint;
                return;
            }
            if (type == Items.BluePrint_1_3)
            {
                value = 0;
                name = "Blueprint pieces 3 / 5";
                description = "Blueprint pieces for a new tool.";
                usage = ItemUse.AlwaysEquipped;
                level = -1;
                itemType = ItemType.BluePrint;
                return;
            }
            if (type == Items.BluePrint_1_4)
            {
                value = 0;
                name = "Blueprint pieces 4 / 5";
                description = "Blueprint pieces for a new tool.";
                usage = ItemUse.AlwaysEquipped;
                level = -1;
                itemType = ItemType.BluePrint;
                return;
            }
            if (type == Items.BluePrint_1_5)
            {
                value = 0;
                name = "Blueprint pieces 5 / 5";
                description = "Blueprint for a new tool.";
                usage = ItemUse.AlwaysEquipped;
                level = -1;
                itemType = ItemType.BluePrint;
                return;
            }
            // The machine set repeats the tool set's fields and changes only the word in the
            // description.
            if (type == Items.BluePrint_2_1)
            {
                value = 0;
                name = "Blueprint piece 1 / 5";
                description = "Blueprint piece for a new machine.";
                usage = ItemUse.AlwaysEquipped;
                level = -1;
                itemType = ItemType.BluePrint;
                return;
            }
            if (type == Items.BluePrint_2_2)
            {
                value = 0;
                name = "Blueprint pieces 2 / 5";
                description = "Blueprint pieces for a new machine.";
                usage = ItemUse.AlwaysEquipped;
                level = -1;
                itemType = ItemType.BluePrint;
                return;
            }
            if (type == Items.BluePrint_2_3)
            {
                value = 0;
                name = "Blueprint pieces 3 / 5";
                description = "Blueprint pieces for a new machine.";
                usage = ItemUse.AlwaysEquipped;
                level = -1;
                itemType = ItemType.BluePrint;
                return;
            }
            if (type == Items.BluePrint_2_4)
            {
                value = 0;
                name = "Blueprint pieces 4 / 5";
                description = "Blueprint pieces for a new machine.";
                usage = ItemUse.AlwaysEquipped;
                level = -1;
                itemType = ItemType.BluePrint;
                return;
            }
            if (type == Items.BluePrint_2_5)
            {
                value = 0;
                name = "Blueprint pieces 5 / 5";
                description = "Blueprint for a new machine.";
                usage = ItemUse.AlwaysEquipped;
                level = -1;
                itemType = ItemType.BluePrint;
                return;
            }
            // The unnumbered BluePrint_1 and BluePrint_2 share the numbered pieces' value, level
            // and category but use InstantUse instead of AlwaysEquipped.
            if (type == Items.BluePrint_1)
            {
                value = 0;
                name = "Blueprint piece";
                description = "Blueprint piece for a new tool.";
                usage = ItemUse.InstantUse;
                level = -1;
                itemType = ItemType.BluePrint;
                return;
            }
            if (type == Items.BluePrint_2)
            {
                value = 0;
                name = "Blueprint piece";
                description = "Blueprint piece for a new machine.";
                usage = ItemUse.InstantUse;
                level = -1;
                itemType = ItemType.BluePrint;
                return;
            }
            
            // Reached only by a type with no branch above, including Items.None. Each lookup tests
            // for None before building its fallback Item, so None never lands here from a lookup.
            throw new NotSupportedException("Item type properties not given.");
               
        }

        /// <summary>
        /// Maps each lantern tier to a float distance, from 2 for the small lantern up to 7 for the
        /// colossal one, in steps of 1.
        /// </summary>
        public static float getLanternDistance(Items item)
        {
            // Checked from the largest tier down. Order has no effect, since each test is an
            // equality match that returns.
            if (item == Items.LanternColossal)
                return 7;
            if (item == Items.LanternGigantic)
                return 6;
            if (item == Items.LanternHuge)
                return 5;
            if (item == Items.LanternLarge)
                return 4;
            if (item == Items.LanternMedium)
                return 3;
            if (item == Items.LanternSmall)
                return 2;

            // For an unlisted value, a throwaway Item is built only to read its category. A
            // lantern type missing from the table throws, while Items.None and any non-lantern
            // type get 0. Building that Item throws NotSupportedException for any value without a
            // constructor branch.
            if (item != Items.None && (new Item(item)).itemType == ItemType.Lantern)
                throw new Exception("Not all lantern distances have been specified.");

            return 0;
        }

        /// <summary>
        /// Capacities run 120000 (oilRefillAmount), 240000, 420000, 840000, 1500000 and 2400000
        /// from small to colossal.
        /// </summary>
        public static int getLanternCapacity(Items item)
        {
            if (item == Items.LanternSmall)
                return oilRefillAmount;
            if (item == Items.LanternMedium)
                return 240000;
            if (item == Items.LanternLarge)
                return 420000;
            if (item == Items.LanternHuge)
                return 840000;
            if (item == Items.LanternGigantic)
                return 1500000;
            if (item == Items.LanternColossal)
                return 2400000;

            // Same fallback as getLanternDistance: a lantern missing from the table throws, and
            // any other listed-or-None value returns 0.
            if (item != Items.None && (new Item(item)).itemType == ItemType.Lantern)
                throw new Exception("Not all lantern capacities have been specified.");

            return 0;
        }

        /// <summary>
        /// Bag capacities run 20, 30, 40, 60, 80 and 120 from small to colossal. The constructor's
        /// bag branches put these numbers into their descriptions.
        /// </summary>
        public static int getBagCapacity(Items item)
        {
            if (item == Items.BagSmall)
                return 20;
            if (item == Items.BagMedium)
                return 30;
            if (item == Items.BagLarge)
                return 40;
            if (item == Items.BagHuge)
                return 60;
            if (item == Items.BagGigantic)
                return 80;
            if (item == Items.BagColossal)
                return 120;

            // An unlisted bag type throws here instead of silently getting the default capacity.
            if (item != Items.None && (new Item(item)).itemType == ItemType.Bag)
                throw new Exception("Not all bag capacities have been specified.");

            // 10 is returned for Items.None and for every non-bag type, so passing None gives a
            // capacity of 10 rather than 0. Any listed bag gives at least 20, more than this
            // default.
            return 10;
        }

        /// <summary>
        /// Fuel tank capacities run 5000 (fuelRefillAmount), 10000, 15000, 20000, 30000 and 40000
        /// from small to colossal.
        /// </summary>
        public static int getFuelCapacity(Items item)
        {
            if (item == Items.FuelTankSmall)
                return fuelRefillAmount;
            if (item == Items.FuelTankMedium)
                return 10000;
            if (item == Items.FuelTankLarge)
                return 15000;
            if (item == Items.FuelTankHuge)
                return 20000;
            if (item == Items.FuelTankGigantic)
                return 30000;
            if (item == Items.FuelTankColossal)
                return 40000;

            // Same category check as the other lookups. A non-tank value or Items.None returns 0.
            if (item != Items.None && (new Item(item)).itemType == ItemType.FuelTank)
                throw new Exception("Not all fuel tank capacities have been specified.");

            return 0;
        }

        /// <summary>
        /// Unlike the other lookups, this one stores the tier's rate in a local first, so the
        /// trial-mode scaling below covers every pick tier in one place.
        /// </summary>
        public static float getPickDigRate(Items item)
        {
            float rate = 0;
            if (item == Items.PickAxeSmall)
                rate = 75;
            else if (item == Items.PickAxeMedium)
                rate = 300;
            else if (item == Items.PickAxeLarge)
                rate = 700;
            else if (item == Items.PickAxeHuge)
                rate = 1100;
            else if (item == Items.PickAxeGigantic)
                rate = 1500;
            else if (item == Items.PickAxeColossal)
                rate = 2200;

            // Guide.IsTrialMode from XNA GamerServices reports whether the game runs as a trial.
            // If it does, every pick rate is multiplied by 1.5, so the medium pick's 300 becomes
            // 450. A non-pick value stays 0, since 0 times 1.5 is 0.
            if (Guide.IsTrialMode)
                rate *= 1.5f;

            // A positive rate means a pick tier matched, so it returns before the category check.
            // Only unmatched values go on to build an Item.
            if (rate > 0)
                return rate;

            if (item != Items.None && (new Item(item)).itemType == ItemType.PickAxe)
                throw new Exception("Not all pick rates have been specified.");

            return 0;
        }

        /// <summary>
        /// Drill rates run 80, 100.2, 120, 180, 250 and 450 from DrillSlow to DrillColossal. Unlike
        /// pick rates, they are not scaled in trial mode.
        /// </summary>
        public static float getDrillDigRate(Items item)
        {
            if (item == Items.DrillSlow)
                return 80;
            if (item == Items.DrillMedium)
                return 100.2f;
            if (item == Items.DrillFast)
                return 120;
            if (item == Items.DrillLaser)
                return 180;
            if (item == Items.DrillGigantic)
                return 250;
            if (item == Items.DrillColossal)
                return 450;
            
            // Same category check as the other lookups. Any non-drill value, including a jack
            // hammer or pick, returns 0.
            if (item != Items.None && (new Item(item)).itemType == ItemType.Drill)
                throw new Exception("Not all drill rates have been specified.");

            return 0;
        }

        /// <summary>
        /// The constructor calls this for each elevator's description. The short elevator gives 30
        /// and the long one 100; anything else falls through to the category check.
        /// </summary>
        public static int getElevatorLength(Items item)
        {
            if (item == Items.ElevatorMachineShort)
                return 30;
            if (item == Items.ElevatorMachineLong)
                return 100;

            if (item != Items.None && (new Item(item)).itemType == ItemType.Elevator)
                throw new Exception("Not all elevator depths have been specified.");

            return 0;
        }

        /// <summary>
        /// Hook reaches run 3, 4, 5, 7, 10 and 20 from short to colossal. The constructor quotes
        /// them in metres in each hook's description.
        /// </summary>
        public static int getGrabHookLength(Items item)
        {
            if (item == Items.GrabHookShort)
                return 3;
            if (item == Items.GrabHookMedium)
                return 4;
            if (item == Items.GrabHookLarge)
                return 5;
            if (item == Items.GrabHookHuge)
                return 7;
            if (item == Items.GrabHookGigantic)
                return 10;
            if (item == Items.GrabHookColossal)
                return 20;

            if (item != Items.None && (new Item(item)).itemType == ItemType.GrabHook)
                throw new Exception("Not all grab hook lengths have been specified.");

            return 0;
        }

        /// <summary>
        /// One texture per Items value, indexed by its integer value and shared by all instances.
        /// With 128 slots, every Items value used as an index must be below 128. Every slot starts
        /// null and only LoadContent fills them.
        /// </summary>
        public static Texture2D[] itemTextures = new Texture2D[128];
        /// <summary>
        /// Must run before any Item is constructed, because the constructor copies its image from
        /// this table. XNA's ContentManager caches assets by name, so slots loading the same asset
        /// hold one shared Texture2D instance.
        /// </summary>
        public static void LoadContent(ContentManager Content)
        {
            itemTextures[(int)Items.DrillSlow] = Content.Load<Texture2D>("items/Drill_Grey");
            itemTextures[(int)Items.DrillMedium] = Content.Load<Texture2D>("items/Drill_Blue");
            itemTextures[(int)Items.DrillFast] = Content.Load<Texture2D>("items/Drill_Red");
            itemTextures[(int)Items.DrillLaser] = Content.Load<Texture2D>("items/Drill_Green");
            itemTextures[(int)Items.DrillGigantic] = Content.Load<Texture2D>("items/Drill_Gigantic");
            itemTextures[(int)Items.DrillColossal] = Content.Load<Texture2D>("items/Drill_Colossal");



            // All three jack hammer tiers load the same asset, so they share one image.
            itemTextures[(int)Items.JackHammerSlow] = Content.Load<Texture2D>("items/jackhammer");
            itemTextures[(int)Items.JackHammerMedium] = Content.Load<Texture2D>("items/jackhammer");
            itemTextures[(int)Items.JackHammerFast] = Content.Load<Texture2D>("items/jackhammer");

            // Each pick tier loads its own asset, and the asset names differ in capitalisation
            // from tier to tier.
            itemTextures[(int)Items.PickAxeSmall] = Content.Load<Texture2D>("items/pick_small");
            itemTextures[(int)Items.PickAxeMedium] = Content.Load<Texture2D>("items/pick_medium");
            itemTextures[(int)Items.PickAxeLarge] = Content.Load<Texture2D>("items/pick_large");
            itemTextures[(int)Items.PickAxeHuge] = Content.Load<Texture2D>("items/pick_Huge");
            itemTextures[(int)Items.PickAxeGigantic] = Content.Load<Texture2D>("items/pick_Gigantic");
            itemTextures[(int)Items.PickAxeColossal] = Content.Load<Texture2D>("items/pick_Colossal");



            // Each grab hook tier has its own asset, unlike the jack hammers.
            itemTextures[(int)Items.GrabHookShort] = Content.Load<Texture2D>("items/grabhook_Grey");
            itemTextures[(int)Items.GrabHookMedium] = Content.Load<Texture2D>("items/grabhook_blue");
            itemTextures[(int)Items.GrabHookLarge] = Content.Load<Texture2D>("items/grabhook_Red");
            itemTextures[(int)Items.GrabHookHuge] = Content.Load<Texture2D>("items/grabhook_Green");
            itemTextures[(int)Items.GrabHookGigantic] = Content.Load<Texture2D>("items/grabhook_Gigantic");
            itemTextures[(int)Items.GrabHookColossal] = Content.Load<Texture2D>("items/grabhook_Colossal");



            itemTextures[(int)Items.ElevatorMachineShort] = Content.Load<Texture2D>("items/elevator_icon_short");
            itemTextures[(int)Items.ElevatorMachineLong] = Content.Load<Texture2D>("items/elevator_icon_long");

            itemTextures[(int)Items.Ladder] = Content.Load<Texture2D>("items/ladder");

            itemTextures[(int)Items.FuelTankSmall] = Content.Load<Texture2D>("items/fuelTankSmall");
            itemTextures[(int)Items.FuelTankMedium] = Content.Load<Texture2D>("items/fuelTankMedium");
            itemTextures[(int)Items.FuelTankLarge] = Content.Load<Texture2D>("items/fuelTankLarge");
            itemTextures[(int)Items.FuelTankHuge] = Content.Load<Texture2D>("items/fuelTankHuge");
            itemTextures[(int)Items.FuelTankGigantic] = Content.Load<Texture2D>("items/fuelTankGigantic");
            itemTextures[(int)Items.FuelTankColossal] = Content.Load<Texture2D>("items/fuelTankColossal");

            itemTextures[(int)Items.LanternSmall] = Content.Load<Texture2D>("items/lantern_small");
            itemTextures[(int)Items.LanternMedium] = Content.Load<Texture2D>("items/lantern_medium");
            itemTextures[(int)Items.LanternLarge] = Content.Load<Texture2D>("items/lantern_large");
            itemTextures[(int)Items.LanternHuge] = Content.Load<Texture2D>("items/lantern_huge");
            itemTextures[(int)Items.LanternGigantic] = Content.Load<Texture2D>("items/lantern_Gigantic");
            itemTextures[(int)Items.LanternColossal] = Content.Load<Texture2D>("items/lantern_Colossal");

            itemTextures[(int)Items.BagSmall] = Content.Load<Texture2D>("items/Bag_small");
            itemTextures[(int)Items.BagMedium] = Content.Load<Texture2D>("items/Bag_medium");
            itemTextures[(int)Items.BagLarge] = Content.Load<Texture2D>("items/Bag_large");
            itemTextures[(int)Items.BagHuge] = Content.Load<Texture2D>("items/Bag_huge");
            itemTextures[(int)Items.BagGigantic] = Content.Load<Texture2D>("items/Bag_Gigantic");
            itemTextures[(int)Items.BagColossal] = Content.Load<Texture2D>("items/Bag_Colossal");

            // Gems and ores are loaded from the resources folder, while tools and equipment come
            // from items.
            itemTextures[(int)Items.GemSmall] = Content.Load<Texture2D>("resources/gem_small");
            itemTextures[(int)Items.GemLarge] = Content.Load<Texture2D>("resources/gem_large");
            itemTextures[(int)Items.GemEmerald] = Content.Load<Texture2D>("resources/gem_emerald_small");
            itemTextures[(int)Items.GemRuby] = Content.Load<Texture2D>("resources/gem_ruby_Medium");
            itemTextures[(int)Items.GemSaphire] = Content.Load<Texture2D>("resources/gem_Saphire_Large");
            itemTextures[(int)Items.GemDiamond] = Content.Load<Texture2D>("resources/gem_Diamond_Large");



            // Every ore gets a texture here, and the check at the end requires that every slot
            // below Items.Count is filled.
            itemTextures[(int)Items.CopperOre] = Content.Load<Texture2D>("resources/copper_ore");
            itemTextures[(int)Items.TinOre] = Content.Load<Texture2D>("resources/tin_ore");
            itemTextures[(int)Items.IronOre] = Content.Load<Texture2D>("resources/iron_ore");
            itemTextures[(int)Items.CobaltOre] = Content.Load<Texture2D>("resources/cobalt_ore");
            itemTextures[(int)Items.SilverOre] = Content.Load<Texture2D>("resources/silver_ore");
            itemTextures[(int)Items.TitaniumOre] = Content.Load<Texture2D>("resources/titanium_ore");
            itemTextures[(int)Items.AuroraliteOre] = Content.Load<Texture2D>("resources/auroralite_ore");
            itemTextures[(int)Items.IncedioliteOre] = Content.Load<Texture2D>("resources/incediolite_ore");
            itemTextures[(int)Items.HorrorliteOre] = Content.Load<Texture2D>("resources/horrorlite_ore");
            itemTextures[(int)Items.RoyaliteOre] = Content.Load<Texture2D>("resources/royalite_ore");
            itemTextures[(int)Items.MytholiteOre] = Content.Load<Texture2D>("resources/mytholite_ore");
            itemTextures[(int)Items.DeathiumOre] = Content.Load<Texture2D>("resources/deathium_ore");
            itemTextures[(int)Items.ToxiumOre] = Content.Load<Texture2D>("resources/toxium_ore");
            itemTextures[(int)Items.InfernaliteOre] = Content.Load<Texture2D>("resources/infernalite_ore");



            itemTextures[(int)Items.GoldSmall] = Content.Load<Texture2D>("resources/gold_small");
            // GoldLarge loads the same asset as GoldSmall, so both show one image.
            itemTextures[(int)Items.GoldLarge] = Content.Load<Texture2D>("resources/gold_small");

            itemTextures[(int)Items.OilRefill] = Content.Load<Texture2D>("items/oil");

            itemTextures[(int)Items.FuelRefill] = Content.Load<Texture2D>("items/fuel");

            // The teleporter loads the same asset as FuelRefill, so both show one image.
            itemTextures[(int)Items.Teleporter] = Content.Load<Texture2D>("items/fuel");

            // All twelve blueprint items load the same asset, so they share one image.
            itemTextures[(int)Items.BluePrint_1_1] = Content.Load<Texture2D>("items/blueprint");
            itemTextures[(int)Items.BluePrint_1_2] = Content.Load<Texture2D>("items/blueprint");
            itemTextures[(int)Items.BluePrint_1_3] = Content.Load<Texture2D>("items/blueprint");
            itemTextures[(int)Items.BluePrint_1_4] = Content.Load<Texture2D>("items/blueprint");
            itemTextures[(int)Items.BluePrint_1_5] = Content.Load<Texture2D>("items/blueprint");

            itemTextures[(int)Items.BluePrint_2_1] = Content.Load<Texture2D>("items/blueprint");
            itemTextures[(int)Items.BluePrint_2_2] = Content.Load<Texture2D>("items/blueprint");
            itemTextures[(int)Items.BluePrint_2_3] = Content.Load<Texture2D>("items/blueprint");
            itemTextures[(int)Items.BluePrint_2_4] = Content.Load<Texture2D>("items/blueprint");
            itemTextures[(int)Items.BluePrint_2_5] = Content.Load<Texture2D>("items/blueprint");

            itemTextures[(int)Items.BluePrint_1] = Content.Load<Texture2D>("items/blueprint");
            itemTextures[(int)Items.BluePrint_2] = Content.Load<Texture2D>("items/blueprint");



            // Checks every slot from 1 up to Items.Count - 1 and throws on the first null one.
            // Adding an Items value below Count without a matching load line therefore fails as
            // soon as LoadContent runs. Slot 0 is never checked. If Count exceeded 128, indexing
            // slot 128 would throw IndexOutOfRangeException before any null test.
            for (int i = 1; i < (int)Items.Count; i++)
            {
                if (itemTextures[i] == null)
                    throw new Exception("Texture has not been given.");
            }
        }
    }
}
