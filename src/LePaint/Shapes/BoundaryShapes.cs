/*
 * Shapes drawn inside their bounds as outlines in the current brush colour and thickness. Each
 * has a point constructor, a private parameterless one and a ToString with its name.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace LePaint.Shapes
{
    public class Parallelogram : BoundaryShape
    {
        public Parallelogram(Point pt)
            : base(pt)
        {
        }

        private Parallelogram()
        {
        }

        internal override void Draw(DrawingContext drawingContext)
        {
            double skew = bounds.Width / 4;
            Point[] pts = { new Point(bounds.Left + skew, bounds.Top), bounds.TopRight, new Point(bounds.Right - skew, bounds.Bottom), bounds.BottomLeft };
            drawingContext.DrawGeometry(null, OutlinePen, PolygonGeometry(pts, true));
        }

        public override String ToString()
        {
            return "Parallelogram";
        }
    }

    public class Rhombus : BoundaryShape
    {
        public Rhombus(Point pt)
            : base(pt)
        {
        }

        private Rhombus()
        {
        }

        internal override void Draw(DrawingContext drawingContext)
        {
            drawingContext.DrawGeometry(null, OutlinePen, PolygonGeometry(RadialPoints(bounds, 4, 1), true));
        }

        public override String ToString()
        {
            return "Rhombus";
        }
    }

    public class Cube : BoundaryShape
    {
        public Cube(Point pt)
            : base(pt)
        {
        }

        private Cube()
        {
        }

        internal override void Draw(DrawingContext drawingContext)
        {
            double d = Math.Min(bounds.Width, bounds.Height) / 4;
            Rect front = new Rect(bounds.Left, bounds.Top + d, Math.Max(0, bounds.Width - d), Math.Max(0, bounds.Height - d));
            Rect back = front;
            back.Offset(d, -d);
            Pen pen = OutlinePen;
            drawingContext.DrawRectangle(null, pen, front);
            drawingContext.DrawRectangle(null, pen, back);
            drawingContext.DrawLine(pen, front.TopLeft, back.TopLeft);
            drawingContext.DrawLine(pen, front.TopRight, back.TopRight);
            drawingContext.DrawLine(pen, front.BottomLeft, back.BottomLeft);
            drawingContext.DrawLine(pen, front.BottomRight, back.BottomRight);
        }

        public override String ToString()
        {
            return "Cube";
        }
    }

    public class Cylinder : BoundaryShape
    {
        public Cylinder(Point pt)
            : base(pt)
        {
        }

        private Cylinder()
        {
        }

        internal override void Draw(DrawingContext drawingContext)
        {
            double rx = bounds.Width / 2;
            double ry = bounds.Height / 8;
            double cx = bounds.Left + rx;
            Pen pen = OutlinePen;
            drawingContext.DrawEllipse(null, pen, new Point(cx, bounds.Top + ry), rx, ry);
            drawingContext.DrawEllipse(null, pen, new Point(cx, bounds.Bottom - ry), rx, ry);
            drawingContext.DrawLine(pen, new Point(bounds.Left, bounds.Top + ry), new Point(bounds.Left, bounds.Bottom - ry));
            drawingContext.DrawLine(pen, new Point(bounds.Right, bounds.Top + ry), new Point(bounds.Right, bounds.Bottom - ry));
        }

        public override String ToString()
        {
            return "Cylinder";
        }
    }

    public class FiveStar : BoundaryShape
    {
        public FiveStar(Point pt)
            : base(pt)
        {
        }

        private FiveStar()
        {
        }

        internal override void Draw(DrawingContext drawingContext)
        {
            drawingContext.DrawGeometry(null, OutlinePen, PolygonGeometry(RadialPoints(bounds, 5, 0.382), true));
        }

        public override String ToString()
        {
            return "FiveStar";
        }
    }

    public class PolyStar : BoundaryShape
    {
        public PolyStar(Point pt)
            : base(pt)
        {
        }

        private PolyStar()
        {
        }

        internal override void Draw(DrawingContext drawingContext)
        {
            drawingContext.DrawGeometry(null, OutlinePen, PolygonGeometry(RadialPoints(bounds, 8, 0.5), true));
        }

        public override String ToString()
        {
            return "PolyStar";
        }
    }

    public class LeRectangle : BoundaryShape
    {
        public LeRectangle(Point pt)
            : base(pt)
        {
        }

        private LeRectangle()
        {
        }

        internal override void Draw(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(null, OutlinePen, bounds);
        }

        public override String ToString()
        {
            return "LeRectangle";
        }
    }

    public class OvalShape : BoundaryShape
    {
        public OvalShape(Point pt)
            : base(pt)
        {
        }

        private OvalShape()
        {
        }

        internal override void Draw(DrawingContext drawingContext)
        {
            Point center = new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
            drawingContext.DrawEllipse(null, OutlinePen, center, bounds.Width / 2, bounds.Height / 2);
        }

        public override String ToString()
        {
            return "OvalShape";
        }
    }

    public class ArrowShape : BoundaryShape
    {
        public ArrowShape(Point pt)
            : base(pt)
        {
        }

        private ArrowShape()
        {
        }

        internal override void Draw(DrawingContext drawingContext)
        {
            double y = bounds.Top + bounds.Height / 2;
            double head = Math.Min(bounds.Width / 3, bounds.Height / 2);
            Pen pen = OutlinePen;
            drawingContext.DrawLine(pen, new Point(bounds.Left, y), new Point(bounds.Right, y));
            drawingContext.DrawLine(pen, new Point(bounds.Right - head, y - head), new Point(bounds.Right, y));
            drawingContext.DrawLine(pen, new Point(bounds.Right - head, y + head), new Point(bounds.Right, y));
        }

        public override String ToString()
        {
            return "ArrowShape";
        }
    }

    public class TextShape : BoundaryShape
    {
        public String Text { get; set; }

        private double fontSize = EditCanvasCfg.CurrentFont.Size;

        public TextShape(Point pt)
            : base(pt)
        {
        }

        private TextShape()
        {
        }

        internal override void Draw(DrawingContext drawingContext)
        {
            FormattedText text = new FormattedText(Text ?? "", CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily.Source), fontSize, currentBrushColor);
            if (bounds.Width > 0)
            {
                text.MaxTextWidth = bounds.Width;
            }
            drawingContext.DrawText(text, bounds.TopLeft);
        }

        public override String ToString()
        {
            return "TextShape";
        }
    }

    public class ZoneShape : BoundaryShape
    {
        public ZoneShape(Point pt)
            : base(pt)
        {
        }

        private ZoneShape()
        {
        }

        internal override void Draw(DrawingContext drawingContext)
        {
            Pen pen = OutlinePen;
            pen.DashStyle = DashStyles.Dash;
            drawingContext.DrawRectangle(null, pen, bounds);
        }

        public override String ToString()
        {
            return "ZoneShape";
        }
    }
}
