/*
 * Kinds of scenery object; Count, last, equals eleven, the number of kinds.
 */
namespace Miner
{
    public enum SceneryType
    {
        Shop,
        Tree,
        Grass,
        Cloud,
        SavePoint,
        Steel,
        Light,
        Mist,
        Crystal,
        Mountains,
        Hills,

        Count,

    }
}
