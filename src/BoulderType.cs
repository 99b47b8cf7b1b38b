/*
 * Lists the kinds of boulder: Rock, Dirt and Ladder, valued 0 to 2.
 */
namespace Miner
{
    public enum BoulderType
    {
        Rock,
        Dirt,
        Ladder
    }
}
