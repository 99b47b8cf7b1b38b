namespace Miner
{
    public enum ItemUse
    {
        AlwaysEquipped = 1,
        Resource = 2,
        Sellable = 4,
        Usable = 8,
        InstantUse = 16,
        Buildable = 32,
        CapacityAdd = 64,
        DeathLost = 128,

        IndirectUse = InstantUse, // oil, fuel, upgrades: used up when acquired
        InventoryCount = CapacityAdd, // counts towards the bag limit
        Value = Resource, // worth money when found
        ShowItemTile = Buildable, // shows the tile it will be placed on

        EquipToUse = Usable | CapacityAdd,
        EquipToUseFuel = Usable | CapacityAdd,
        EquipToBuild = Usable | Buildable | CapacityAdd,
        EquipToSell = Usable | Sellable | Resource | CapacityAdd | DeathLost
    }
}
