/*
 * Layers for drawing, whose implicit values run 0 to 3 in declaration order.
 */
namespace Miner
{
    public enum DrawLayer
    {
        Dirt,
        Full,
        Empty,
        Objects
    }
}
