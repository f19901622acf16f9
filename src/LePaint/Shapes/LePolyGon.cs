/*
 * A regular polygon of TotalPoints corners inscribed in the bounds, drawn as an outline in the
 * current brush colour and thickness.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace LePaint.Shapes
{
    public class LePolyGon : BoundaryShape
    {
        public int TotalPoints { get; set; }

        public LePolyGon(Point pt)
            : base(pt)
        {
        }

        public LePolyGon()
        {
        }

        internal override void Draw(DrawingContext drawingContext)
        {
            if (TotalPoints < 3)
            {
                return;
            }
            drawingContext.DrawGeometry(null, OutlinePen, PolygonGeometry(RadialPoints(bounds, TotalPoints, 1), true));
        }

        public override String ToString()
        {
            return "LePolyGon";
        }
    }
}
