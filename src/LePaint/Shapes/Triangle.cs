/*
 * A polygon shape with three points. The point constructor sets TotalPoints to 3 after the base
 * LePolyGon constructor has run, and ToString reports the name Triangle.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using LePaint.Controller;
using LePaint.Serialization;

namespace LePaint.Shapes
{
    /// <summary>Triangle is a polygon with three points that can be drawn on a DrawingCanvas and that the user can manipulate
    /// </summary>
    public class Triangle : LePolyGon
    {
        public Triangle(Point pt)
            : base(pt)
        {
            TotalPoints = 3;
        }

        private Triangle()
        {
        }

        public override String ToString()
        {
            return "Triangle";
        }
    }
}
