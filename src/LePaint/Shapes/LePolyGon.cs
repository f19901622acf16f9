/*
 * A polygon of TotalPoints corners laid out in its bounds; no capture tool makes one, and it draws
 * nothing.
 */
using System;
using System.Windows;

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

        public override String ToString()
        {
            return "LePolyGon";
        }
    }
}
