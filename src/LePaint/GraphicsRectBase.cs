/*
 * Holds a rectangle's four edges and its line style. Draw marks the corners and edge centres with
 * small squares in the object colour; Contains tests the normalized rectangle.
 */
using System.Windows;
using System.Windows.Media;

namespace LePaint
{
    public class GraphicsRectBase
    {
        protected double graphicsLineWidth = 1;
        protected Color graphicsObjectColor = Colors.Black;
        /// <summary>
        /// Divisor for the line width; ActualLineWidth ignores it when it is zero or negative.
        /// </summary>
        protected double graphicsActualScale = 1;

        public GraphicsRectBase()
        {
        }

        public double RectLeft { get; set; }

        public double RectTop { get; set; }

        public double RectRight { get; set; }

        public double RectBottom { get; set; }

        protected double ActualLineWidth
        {
            // Example: line width 2 at scale 2 gives 1.
            get { return graphicsActualScale > 0 ? graphicsLineWidth / graphicsActualScale : graphicsLineWidth; }
        }

        public Rect Rect
        {
            // Built from two corner points, so the edges may be set in either order; the resulting
            // Rect always has a non-negative size.
            get { return new Rect(new Point(RectLeft, RectTop), new Point(RectRight, RectBottom)); }
        }

        public virtual void Draw(DrawingContext drawingContext)
        {
            Rect r = this.Rect;
            // Example: line width 1 at scale 1 gives squares 5 units wide, centred on each point.
            double size = ActualLineWidth * 2 + 3;
            Brush brush = new SolidColorBrush(graphicsObjectColor);
            double[] xs = { r.Left, r.Left + r.Width / 2, r.Right };
            double[] ys = { r.Top, r.Top + r.Height / 2, r.Bottom };
            foreach (double x in xs)
            {
                foreach (double y in ys)
                {
                    // Skips the centre of the three-by-three grid, leaving eight marks: four
                    // corners and four edge centres.
                    if (x == xs[1] && y == ys[1])
                    {
                        continue;
                    }
                    drawingContext.DrawRectangle(brush, null, new Rect(x - size / 2, y - size / 2, size, size));
                }
            }
        }

        public virtual bool Contains(Point point)
        {
            // Tests the normalized rectangle, its edges included.
            return this.Rect.Contains(point);
        }
    }
}
