using System.Windows;

namespace EditCanvas.Shapes
{
    public static class Common
    {
        public static Point MovePoint(Point p, Point offset)
        {
            return new Point(p.X + offset.X, p.Y + offset.Y);
        }

        /// <summary>
        /// The rectangle spanned by two opposite corners, in any order.
        /// </summary>
        public static Rect GetRect(Point a, Point b)
        {
            return new Rect(a, b);
        }
    }
}
