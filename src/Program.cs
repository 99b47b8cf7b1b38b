using System;

namespace Miner
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (Minor game = new Minor())
            {
                game.Run();
            }
        }
    }
}
