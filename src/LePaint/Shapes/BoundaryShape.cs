/*
 * A shape laid out in a bounding rectangle, drawn in canvas coordinates from the element's origin.
 * The brush and thickness are taken from EditCanvasCfg when the shape is made. While drawing,
 * ptOrigin is the anchor and ptCurrent follows the mouse; bounds spans the two.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using EditCanvas.Shapes;

namespace LePaint.Shapes
{
    public abstract class BoundaryShape : LeShape
    {
        protected Rect bounds;
        protected Point ptOrigin;
        protected Point ptCurrent;
        protected Point ptPrevious;
        protected Brush currentBrushColor;
        protected double currentBrushThickness;
        protected bool isResizingShape;

        protected BoundaryShape()
        {
            currentBrushColor = EditCanvasCfg.CurrentBrushColor;
            currentBrushThickness = EditCanvasCfg.CurrentBrushThickness;
            SolidColorBrush solid = currentBrushColor as SolidColorBrush;
            BorderColor = solid != null ? solid.Color : Colors.Red;
            FromColor = BorderColor;
            ToColor = BorderColor;
            BorderWidth = currentBrushThickness;
        }

        protected BoundaryShape(Point pt)
            : this()
        {
            ptOrigin = pt;
            ptCurrent = pt;
            bounds = new Rect(pt, pt);
        }

        public bool ShowBorder { get; set; }

        public bool Fill { get; set; }

        public Color FromColor { get; set; }

        public Color ToColor { get; set; }

        public Color BorderColor { get; set; }

        public double BorderWidth { get; set; }

        protected Pen OutlinePen
        {
            get { return new Pen(currentBrushColor, currentBrushThickness); }
        }

        internal abstract void Draw(DrawingContext drawingContext);

        protected override void OnRender(DrawingContext drawingContext)
        {
            Draw(drawingContext);
        }

        public void RefreshDrawing()
        {
            InvalidateVisual();
        }

        public override void MouseDown(Object sender, MouseButtonEventArgs e)
        {
            ptPrevious = e.GetPosition(EditCanvasWnd.Self.myCanvas);
        }

        public override void MouseMove(Object sender, MouseEventArgs e)
        {
            if (Selected && e.LeftButton == MouseButtonState.Pressed)
            {
                Point pt = e.GetPosition(EditCanvasWnd.Self.myCanvas);
                MoveShape(ptPrevious, pt);
                ptPrevious = pt;
                RefreshDrawing();
            }
        }

        public override void DrawMouseMove(MouseEventArgs e)
        {
            ptCurrent = e.GetPosition(EditCanvasWnd.Self.myCanvas);
            bounds = Common.GetRect(ptOrigin, ptCurrent);
            RefreshDrawing();
        }

        public virtual void MoveShape(Point ptPrevious, Point ptCurrent)
        {
            Vector offset = ptCurrent - ptPrevious;
            bounds.Offset(offset);
            ptOrigin = Common.MovePoint(ptOrigin, new Point(offset.X, offset.Y));
        }

        /// <summary>
        /// Corners of a regular polygon or star inscribed in r, starting at the top. With an inner
        /// ratio below 1, outer and inner corners alternate, giving 2 * count points.
        /// </summary>
        protected static Point[] RadialPoints(Rect r, int count, double innerRatio)
        {
            int steps = innerRatio < 1 ? count * 2 : count;
            Point[] pts = new Point[steps];
            Point c = new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
            for (int i = 0; i < steps; i++)
            {
                double a = -Math.PI / 2 + 2 * Math.PI * i / steps;
                double k = (innerRatio < 1 && i % 2 == 1) ? innerRatio : 1;
                pts[i] = new Point(c.X + k * r.Width / 2 * Math.Cos(a), c.Y + k * r.Height / 2 * Math.Sin(a));
            }
            return pts;
        }

        protected static Geometry PolygonGeometry(Point[] pts, bool closed)
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(pts[0], false, closed);
                for (int i = 1; i < pts.Length; i++)
                {
                    ctx.LineTo(pts[i], true, false);
                }
            }
            geometry.Freeze();
            return geometry;
        }
    }
}
