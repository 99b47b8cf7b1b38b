/*
 * One map cell; a default Tile has type 0 and damage 0.
 */
namespace Miner
{
    struct Tile
    {
        public byte type;
        public byte edges;
        public byte random;
        public float damage;
    }
}
