/*
 * Holds a save's file name, name and date in a value type.
 */
using System;

namespace Miner
{
    public struct SaveGame
    {
        public string fileName;
        public string name;
        public DateTime date;
    }
}
