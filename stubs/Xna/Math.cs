// Stand-in for Microsoft XNA Framework 3.1 (no registry serves it): the maths types the game uses, doing their real work.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Unlike XNA's Vector2, this stub lacks Length, Normalize, Dot, unary minus, scalar-first
    /// multiplication and equality operators.
    /// </summary>
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public Vector2(float value)
        {
            X = value;
            Y = value;
        }

        public static Vector2 Zero
        {
            get { return new Vector2(0f, 0f); }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2 operator *(Vector2 a, float scale)
        {
            return new Vector2(a.X * scale, a.Y * scale);
        }

        public static Vector2 operator /(Vector2 a, float divider)
        {
            return new Vector2(a.X / divider, a.Y / divider);
        }

        public static Vector2 operator /(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X / b.X, a.Y / b.Y);
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{{X:{0} Y:{1}}}", X, Y);
        }
    }

    /// <summary>
    /// Unlike XNA's Rectangle, this stub lacks Left, Right, Top, Bottom and Contains.
    /// </summary>
    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        // As XNA: true only when the two overlap by more than an edge.
        public bool Intersects(Rectangle value)
        {
            return value.X < X + Width && X < value.X + value.Width
                && value.Y < Y + Height && Y < value.Y + value.Height;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{{X:{0} Y:{1} Width:{2} Height:{3}}}", X, Y, Width, Height);
        }
    }
}
