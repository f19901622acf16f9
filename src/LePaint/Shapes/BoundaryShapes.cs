/*
 * Shapes laid out in their bounds. LeRectangle and OvalShape draw their outline in the current
 * brush colour and thickness; the others, which no capture tool makes, draw nothing. Each has a
 * point constructor, a private parameterless one and a ToString with its name.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace LePaint.Shapes
{
    /// <summary>
    /// Takes its bounds from BoundaryShape and, overriding no Draw, renders nothing.
    /// </summary>
    public class Parallelogram : BoundaryShape
    {
        public Parallelogram(Point pt)
            : base(pt)
        {
        }

        /// <summary>
        /// Like every private constructor in this file, it takes the configured colour and
        /// thickness but sets no points, so bounds stays the zero rectangle at the origin.
        /// </summary>
        private Parallelogram()
        {
        }

        /// <summary>
        /// Each ToString in this file returns its class name.
        /// </summary>
        public override String ToString()
        {
            return "Parallelogram";
        }
    }

    /// <summary>
    /// Rhombus, like Cube, Cylinder, FiveStar, PolyStar, ArrowShape, TextShape and ZoneShape,
    /// inherits the empty Draw.
    /// </summary>
    public class Rhombus : BoundaryShape
    {
        public Rhombus(Point pt)
            : base(pt)
        {
        }

        private Rhombus()
        {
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

        public override String ToString()
        {
            return "PolyStar";
        }
    }

    /// <summary>
    /// The shape the rectangle tool makes.
    /// </summary>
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
            // No fill, so the captured image shows through; the pen is centred on the edges, so
            // half its thickness lies outside bounds.
            drawingContext.DrawRectangle(null, OutlinePen, bounds);
        }

        public override String ToString()
        {
            return "LeRectangle";
        }
    }

    /// <summary>
    /// The shape the ellipse tool makes.
    /// </summary>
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
            // Centre and radii come from bounds: bounds at (20,50), 30 by 30, give centre (35,65)
            // and radii 15, so the ellipse fits the rectangle the drag spans.
            Point center = new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
            drawingContext.DrawEllipse(null, OutlinePen, center, bounds.Width / 2, bounds.Height / 2);
        }

        public override String ToString()
        {
            return "OvalShape";
        }
    }

    /// <summary>
    /// Not what the arrow tool makes; that tool makes SmallTailArrowShap.
    /// </summary>
    public class ArrowShape : BoundaryShape
    {
        public ArrowShape(Point pt)
            : base(pt)
        {
        }

        private ArrowShape()
        {
        }

        public override String ToString()
        {
            return "ArrowShape";
        }
    }

    /// <summary>
    /// Text from the text tool goes to textLayer, not to this shape.
    /// </summary>
    public class TextShape : BoundaryShape
    {
        public TextShape(Point pt)
            : base(pt)
        {
        }

        private TextShape()
        {
        }

        public override String ToString()
        {
            return "TextShape";
        }
    }

    /// <summary>
    /// No tool in the editor makes this shape.
    /// </summary>
    public class ZoneShape : BoundaryShape
    {
        public ZoneShape(Point pt)
            : base(pt)
        {
        }

        private ZoneShape()
        {
        }

        public override String ToString()
        {
            return "ZoneShape";
        }
    }
}
