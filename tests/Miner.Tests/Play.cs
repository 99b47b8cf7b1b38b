using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

// The game has static state and the stand-in owns the console: the games run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Miner.Tests
{
    /// <summary>
    /// Runs the game as the program does, on steps given as its standard input, and keeps what it printed.
    /// A step is a line of the stand-in's input, or a call on the game made between two steps.
    /// </summary>
    public class Play : TextReader
    {
        /// <summary>
        /// The 5 frames let the game start before Enter; the 90 frames cover the menu's fade.
        /// </summary>
        public const string ToMenu = "wait 5\nEnter\nwait 90";
        public const string ToMenuWithPad = "wait 5\nPad.Start\nwait 90";
        public const string NewGame = "Enter\nwait 60\nS\nwait 60";

        /// <summary>
        /// Holds step lines (strings) and calls (Action&lt;Minor&gt;) in the order the game will
        /// meet them.
        /// </summary>
        readonly Queue<object> steps = new Queue<object>();
        public readonly Minor Game;
        public readonly string Output;

        Play(object[] script)
        {
            foreach (object step in script)
            {
                if (step is string text)
                {
                    // One string can hold several step lines separated by '\n'.
                    foreach (string line in text.Split('\n'))
                        steps.Enqueue(line);
                }
                else
                {
                    steps.Enqueue(step);
                }
            }
            // Console is restored in the finally block even when a step throws. An Assert in a
            // call step fails inside ReadLine and leaves through Game.Run.
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                Console.SetIn(this);
                Console.SetOut(output);
                // Game is assigned before Run, so calls made from ReadLine see it.
                using (Game = new Minor())
                {
                    Game.Run();
                }
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
                // Resets the flag that RunFull sets, so a full game does not carry over into the
                // next run.
                Guide.fullGameForTests = false;
            }
            // Output is only complete once the game has ended; during the run, calls write their
            // marks through Console.
            Output = output.ToString();
        }

        /// <summary>Plays the steps: strings of step lines and Action&lt;Minor&gt; calls.</summary>
        public static Play Run(params object[] script)
        {
            return new Play(script);
        }

        /// <summary>Plays the steps in the full game, which only a test can unlock.</summary>
        public static Play RunFull(params object[] script)
        {
            Guide.fullGameForTests = true;
            return new Play(script);
        }

        /// <summary>
        /// Runs every call queued before the next line, then hands the game that line. Null means
        /// end of input, as TextReader's contract has it.
        /// </summary>
        public override string ReadLine()
        {
            while (steps.Count > 0)
            {
                object step = steps.Dequeue();
                if (step is string line)
                    return line;
                ((Action<Minor>)step)(Game);
            }
            return null;
        }

        /// <summary>A call that puts the player standing in column x, row y of the map.</summary>
        public static Action<Minor> PlaceAt(int x, int y)
        {
            return game =>
            {
                // Offsets of 6 and 12 put the player inside tile (x, y), so Row and Column read
                // back x and y. The velocity is cleared so no fall or walk carries over.
                game.player.position = new Vector2(x * World.tileSize + 6, y * World.tileSize + 12);
                game.player.velocity = new Vector2(0, 0);
            };
        }

        /// <summary>The tile in column x, row y of the trial map, which every new game in the trial starts from.</summary>
        public static TILE_TYPE TrialTile(int x, int y)
        {
            // The file holds four Int32 header values (the second is the map width), then 7 bytes
            // per tile in row order, with the tile type at byte 5. For example, tile (x, y) sits
            // at 16 + (x + y * width) * 7 + 5.
            using (BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Resources/trial_map.sav"))))
            {
                reader.ReadInt32();
                int width = reader.ReadInt32();
                reader.ReadInt32();
                reader.ReadInt32();
                reader.BaseStream.Seek((x + y * width) * 7 + 5, SeekOrigin.Current);
                return (TILE_TYPE)reader.ReadByte();
            }
        }

        /// <summary>The text printed after the last step.</summary>
        public string Screen
        {
            // Throws if no frame was printed.
            get { return Output.Substring(Output.LastIndexOf("--- frame", StringComparison.Ordinal)); }
        }
    }
}
