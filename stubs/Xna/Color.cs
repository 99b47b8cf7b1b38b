// Stand-in for Microsoft XNA Framework 3.1 (no registry serves it): Color, which lives in .Graphics in 3.1.
// Only byte and float constructors exist, as in 3.1, so `new Color(255, 255, 255, byteVar)` binds as it did there.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Unlike XNA's Color, this stub has no PackedValue, no equality operators, no Vector3 or
    /// Vector4 constructors and only some of XNA's named colours.
    /// </summary>
    public struct Color
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public byte A { get; set; }

        public Color(byte r, byte g, byte b)
            : this(r, g, b, (byte)255)
        {
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        // Components from 0 to 1, clamped, as XNA does.
        public Color(float r, float g, float b, float a)
            : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a))
        {
        }

        private static byte ToByte(float value)
        {
            return (byte)Math.Round(Math.Clamp(value, 0f, 1f) * 255f);
        }

        public override string ToString()
        {
            return "{R:" + R + " G:" + G + " B:" + B + " A:" + A + "}";
        }

        // Named colours, with XNA's values; each read gives a fresh copy the game may change.
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color Gray { get { return new Color(128, 128, 128, 255); } }
        public static Color Blue { get { return new Color(0, 0, 255, 255); } }
        public static Color Green { get { return new Color(0, 128, 0, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color Cyan { get { return new Color(0, 255, 255, 255); } }
        public static Color Gold { get { return new Color(255, 215, 0, 255); } }
        public static Color LightGreen { get { return new Color(144, 238, 144, 255); } }
        public static Color Silver { get { return new Color(192, 192, 192, 255); } }
        public static Color Brown { get { return new Color(165, 42, 42, 255); } }
        public static Color Chocolate { get { return new Color(210, 105, 30, 255); } }
        public static Color Crimson { get { return new Color(220, 20, 60, 255); } }
        public static Color DarkGoldenrod { get { return new Color(184, 134, 11, 255); } }
        public static Color DarkOliveGreen { get { return new Color(85, 107, 47, 255); } }
        public static Color ForestGreen { get { return new Color(34, 139, 34, 255); } }
        public static Color Fuchsia { get { return new Color(255, 0, 255, 255); } }
        public static Color Goldenrod { get { return new Color(218, 165, 32, 255); } }
        public static Color Honeydew { get { return new Color(240, 255, 240, 255); } }
        public static Color LightGray { get { return new Color(211, 211, 211, 255); } }
        public static Color MediumOrchid { get { return new Color(186, 85, 211, 255); } }
        public static Color MidnightBlue { get { return new Color(25, 25, 112, 255); } }
        public static Color PowderBlue { get { return new Color(176, 224, 230, 255); } }
        public static Color Purple { get { return new Color(128, 0, 128, 255); } }
    }
}
