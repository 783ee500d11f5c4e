// Stand-in for XNA Framework 3.1: Rectangle.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// XNA's Rectangle also has Left, Bottom, Contains and Intersects, which this stub lacks.
    /// </summary>
    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        public int Right
        {
            get { return this.X + this.Width; }
        }

        public int Top
        {
            get { return this.Y; }
        }
    }
}
