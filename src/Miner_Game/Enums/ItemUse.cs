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
        CapacityAdd = 64
    }
}
