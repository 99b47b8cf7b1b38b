/*
 * Broad item categories, thirteen of them from Drill to Teleporter, valued 0 to 12.
 */
namespace Miner
{
    public enum ItemType
    {
        Drill,
        FuelTank,
        Lantern,
        JackHammer,
        PickAxe,
        Ladder,
        Elevator,
        GrabHook,
        Refill,
        Resource,
        Bag,
        BluePrint,
        Teleporter
    }
}
