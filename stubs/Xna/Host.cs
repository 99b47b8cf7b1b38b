// Stand-in for Microsoft XNA Framework 3.1 (no registry serves it): the host that replaces the window.
// It reads the steps of standard input (what is held on the keyboard and on player one's pad, for how many frames)
// and prints the text of the last drawn frame, row by row, after each step.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    internal static class Host
    {
        // What is held down during one frame.
        internal sealed class Held
        {
            public readonly HashSet<Keys> Keys = new HashSet<Keys>();
            public readonly HashSet<string> Pad = new HashSet<string>();
        }

        private struct Piece
        {
            public float X;
            public int Y;
            public string Text;
            public SpriteFont Font;
        }

        private static readonly HashSet<string> PadParts = new HashSet<string>
        {
            "A", "B", "X", "Y", "Back", "Start", "LeftShoulder", "RightShoulder",
            "DPadUp", "DPadDown", "DPadLeft", "DPadRight",
            "LeftStickUp", "LeftStickDown", "LeftStickLeft", "LeftStickRight",
            "RightStickUp", "RightStickDown", "RightStickLeft", "RightStickRight",
            "LeftTrigger", "RightTrigger",
        };

        private static readonly Held Nothing = new Held();
        private static List<Piece> drawing;
        private static List<Piece> lastDrawn = new List<Piece>();

        internal static int Frame;
        internal static Held Current = Nothing;

        // A new game starts with nothing held, no frames run and a blank screen.
        internal static void Reset()
        {
            Frame = 0;
            Current = Nothing;
            drawing = null;
            lastDrawn = new List<Piece>();
        }

        internal static void Hold(Held held)
        {
            Current = held ?? Nothing;
        }

        // `NAME[+NAME...] [FRAMES]`, `wait FRAMES`, blank or `#...`: the frames the step runs, each with what is held.
        internal static IEnumerable<Held> ParseStep(string line)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#", StringComparison.Ordinal))
            {
                yield break;
            }
            int frames = 1;
            if (words.Length > 2 || (words.Length == 2 && (!int.TryParse(words[1], out frames) || frames < 0)))
            {
                Console.Error.WriteLine("step not understood, ignored: " + line);
                yield break;
            }
            if (words[0] == "wait")
            {
                for (int i = 0; i < frames; i++)
                {
                    yield return Nothing;
                }
                yield break;
            }
            Held held = new Held();
            foreach (string name in words[0].Split('+'))
            {
                Keys key;
                if (name.StartsWith("Pad.", StringComparison.Ordinal) && PadParts.Contains(name.Substring(4)))
                {
                    held.Pad.Add(name.Substring(4));
                }
                else if (name.Length > 0 && char.IsLetter(name[0]) && Enum.TryParse(name, out key) && Enum.IsDefined(key))
                {
                    held.Keys.Add(key);
                }
                else
                {
                    Console.Error.WriteLine("unknown key or button, ignored: " + name);
                }
            }
            for (int i = 0; i < frames; i++)
            {
                yield return held;
            }
            yield return Nothing;
        }

        internal static void BeginDraw()
        {
            drawing = new List<Piece>();
        }

        internal static void EndDraw()
        {
            lastDrawn = drawing;
            drawing = null;
        }

        // Called by SpriteBatch.DrawString: keeps each line of a visible text with its place on the screen.
        internal static void RecordText(SpriteFont font, string text, Vector2 position, Color color)
        {
            if (drawing == null || color.A == 0)
            {
                return;
            }
            string[] lines = text.Replace("\r", "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Length > 0)
                {
                    float y = position.Y + i * font.LineHeight;
                    drawing.Add(new Piece { X = position.X, Y = (int)Math.Floor(y + 0.5f), Text = lines[i], Font = font });
                }
            }
        }

        // The last drawn frame's text: top to bottom, left to right; pieces on one row joined, a space for a gap.
        internal static void PrintScreen(TextWriter output)
        {
            output.WriteLine("--- frame " + Frame);
            foreach (IGrouping<int, Piece> row in lastDrawn.OrderBy(p => p.Y).ThenBy(p => p.X).GroupBy(p => p.Y))
            {
                StringBuilder text = new StringBuilder();
                bool first = true;
                float end = 0f;
                SpriteFont endFont = null;
                foreach (Piece piece in row)
                {
                    if (!first && piece.X - end > endFont.Advance / 2f)
                    {
                        text.Append(' ');
                    }
                    text.Append(piece.Text);
                    end = piece.X + piece.Font.MeasureString(piece.Text).X;
                    endFont = piece.Font;
                    first = false;
                }
                string printed = text.ToString().TrimEnd();
                if (printed.Length > 0)
                {
                    output.WriteLine(printed);
                }
            }
            output.Flush();
        }
    }
}
