/*
 * Regular polygons with five to ten points, built on LePolyGon. Each point constructor only sets
 * TotalPoints after the base constructor has run.
 */
using System;
using System.Windows;

namespace LePaint.Shapes
{
    /// <summary>
    /// Five points; the count is set in the body, so while the base constructors run TotalPoints is
    /// still 0.
    /// </summary>
    public class Pentagon : LePolyGon
    {
        public Pentagon(Point pt)
            : base(pt)
        {
            // Set after LePolyGon's and BoundaryShape's constructors have placed the anchor at pt.
            TotalPoints = 5;
        }

        /// <summary>
        /// The private constructors in this file set no TotalPoints, leaving it 0, and set no
        /// points.
        /// </summary>
        private Pentagon()
        {
        }

        public override String ToString()
        {
            return "Pentagon";
        }
    }

    /// <summary>
    /// Each class below differs from Pentagon only in its count, 6 to 10, and its name.
    /// </summary>
    public class Hexagon : LePolyGon
    {
        public Hexagon(Point pt)
            : base(pt)
        {
            TotalPoints = 6;
        }

        private Hexagon()
        {
        }

        public override String ToString()
        {
            return "Hexagon";
        }
    }

    public class Heptagon : LePolyGon
    {
        public Heptagon(Point pt)
            : base(pt)
        {
            TotalPoints = 7;
        }

        private Heptagon()
        {
        }

        public override String ToString()
        {
            return "Heptagon";
        }
    }

    public class Octagon : LePolyGon
    {
        public Octagon(Point pt)
            : base(pt)
        {
            TotalPoints = 8;
        }

        private Octagon()
        {
        }

        public override String ToString()
        {
            return "Octagon";
        }
    }

    public class Nonagon : LePolyGon
    {
        public Nonagon(Point pt)
            : base(pt)
        {
            TotalPoints = 9;
        }

        private Nonagon()
        {
        }

        public override String ToString()
        {
            return "Nonagon";
        }
    }

    public class Decagon : LePolyGon
    {
        public Decagon(Point pt)
            : base(pt)
        {
            TotalPoints = 10;
        }

        private Decagon()
        {
        }

        public override String ToString()
        {
            return "Decagon";
        }
    }
}
