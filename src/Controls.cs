/*
 * Names the player actions that can be bound to an input, numbered from Up = 0 in declaration
 * order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Miner
{
    public enum Controls
    {
        Up = 0,
        Down,
        Left,
        Right,
        Jump,
        Drill,
        Use,
        Inventory,
        StopElevator,

        /// <summary>
        /// Count is last, so it equals the number of actions (9) and can size an array indexed by
        /// Controls.
        /// </summary>
        Count,
    }
}
