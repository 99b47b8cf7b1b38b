/*
 * Axis-aligned rectangle overlap tests that use strict comparisons, so rectangles that only share
 * an edge do not collide.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Miner
{
    static class Collision
    {
        public static bool rectangleCollision(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
        {
            if (x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1)
                return true;
            return false;
        }

        /// <summary>
        /// Same test for two squares of side tileSize. For example, x1 = 0, x2 = 32 and tileSize 32
        /// give 32 &lt; 32, which is false, so side-by-side tiles do not collide.
        /// </summary>
        public static bool rectTileCollision(int x1, int y1, int x2, int y2, int tileSize)
        {
            if (x1 < x2 + tileSize && x2 < x1 + tileSize &&
                y1 < y2 + tileSize && y2 < y1 + tileSize)
                return true;
            return false;
        }
    }
}
