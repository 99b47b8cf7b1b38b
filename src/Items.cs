/*
 * Lists every specific item, grouped by kind under comments: tools, refills, gems, ores, bags, a
 * teleporter and blueprints, with more tools and ores added after the blueprints. No member has an
 * explicit value, so each is its position counted from None, and the Count member at the end
 * equals the number of items before it.
 */
namespace Miner
{
    public enum Items
    {
        /// <summary>
        /// None is 0, which is also what a default Items field holds, such as
        /// TileTypeData.itemGiven in a zero-initialised struct.
        /// </summary>
        None,

        //Drills
        DrillSlow,
        DrillMedium,
        DrillFast,
        DrillLaser,

        //FuelTanks
        FuelTankSmall,
        FuelTankMedium,
        FuelTankLarge,
        FuelTankHuge,

        //Lanterns
        LanternSmall,
        LanternMedium,
        LanternLarge,
        LanternHuge,

        //Jackhammers
        JackHammerSlow,
        JackHammerMedium,
        JackHammerFast,

        //Pickaxes
        PickAxeSmall,
        PickAxeMedium,
        PickAxeLarge,
        PickAxeHuge,

        //Ladders
        Ladder,

        //Elevator
        ElevatorMachineShort,
        ElevatorMachineLong,

        //GrabHook
        GrabHookShort,
        GrabHookMedium,
        GrabHookLarge,
        GrabHookHuge,

        
        //Refills
        OilRefill,
        FuelRefill,

        //Resources

        //Gems
        GemSmall,
        GemEmerald,
        GemRuby,
        GemSaphire,
        GemDiamond,
        GemLarge,

        //Ores
        CopperOre,
        TinOre,
        IronOre,
        CobaltOre,
        SilverOre,
        TitaniumOre,
        AuroraliteOre,
        IncedioliteOre,
        GoldSmall,
        GoldLarge,

        
        //Bags
        BagSmall,
        BagMedium,
        BagLarge,
        BagHuge,
        BagGigantic,
        BagColossal,

        //Teleporter
        Teleporter,

        //BluePrint
        BluePrint_1_1,
        BluePrint_1_2,
        BluePrint_1_3,
        BluePrint_1_4,
        BluePrint_1_5,
        BluePrint_2_1,
        BluePrint_2_2,
        BluePrint_2_3,
        BluePrint_2_4,
        BluePrint_2_5,


        /// <summary>
        /// These come after the numbered blueprints, so their values are higher than every
        /// BluePrint_x_y member.
        /// </summary>
        BluePrint_1,
        BluePrint_2,

        //New Tools
        DrillGigantic,
        DrillColossal,
        FuelTankGigantic,
        FuelTankColossal,
        LanternGigantic,
        LanternColossal,
        PickAxeGigantic,
        PickAxeColossal,
        GrabHookGigantic,
        GrabHookColossal,

        //New Ores
        HorrorliteOre,
        MytholiteOre,
        RoyaliteOre,
        ToxiumOre,
        DeathiumOre,
        InfernaliteOre,

        //this should always be at the end
        Count,
    }
}
