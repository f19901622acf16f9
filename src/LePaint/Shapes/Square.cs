/*
 * A four-point polygon built on LePolyGon. The point constructor only sets TotalPoints to 4, after
 * the base constructor has run.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using LePaint.Controller;
using LePaint.Serialization;

namespace LePaint.Shapes
{
    public class Square : LePolyGon
    {
        public Square(Point pt)
            : base(pt)
        {
            TotalPoints = 4;
        }

        private Square()
        {
        }

        public override String ToString()
        {
            return "Square";
        }
    }
}
