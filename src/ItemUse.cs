/*
 * Bit flags for item behaviour; each base value is a distinct power of two, so they combine with
 * bitwise OR.
 */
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

        /// <summary>
        /// The combined values are EquipToUse 72, EquipToUseFuel 72, EquipToBuild 104 and
        /// EquipToSell 206, so the first two compare equal.
        /// </summary>
        EquipToUse = Usable | CapacityAdd,
        EquipToUseFuel = Usable | CapacityAdd,
        EquipToBuild = Usable | Buildable | CapacityAdd,
        EquipToSell = Usable | Sellable | Resource | CapacityAdd | DeathLost
    }
}
