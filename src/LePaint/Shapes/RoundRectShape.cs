/*
 * Draws a filled, bordered rectangle with rounded corners over the shape's bounds. Bounds, colours
 * and border settings come from BoundaryShape, and this class keeps only the corner radius. Fill
 * or border is switched off by passing null for the brush or the pen to the drawing call.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using LePaint.Controller;
using LePaint.Serialization;

namespace LePaint.Shapes
{
    /// <summary>RectangleShapes is a rectangle shape that can be drawn on a DrawingCanvas and that the user can manipulate
    /// </summary>
    public class RoundRectShape : BoundaryShape
    {

        /// <summary>
        /// Corner radius in pixels, used as both the X and the Y radius when drawing. It defaults
        /// to 3.
        /// </summary>
        public int Radius
        {
            get { return radius; }
            set { radius = value; }
        }
        private int radius = 3;

        /// <summary>Create a new instance of RectangleShape.
        /// </summary>
        public RoundRectShape(Point pt)
            : base(pt)
        {
           
            // New shapes start with both border and fill on. Draw drops the pen or the brush when
            // either of these is false.
            ShowBorder = true;
            Fill = true;
        }

        /// <summary>Create an instance of RectangleShape
        /// </summary>
        private RoundRectShape()
        {
        }

        /// <summary>Draw Rectangle shape using draw context.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        internal override void Draw(DrawingContext drawingContext)
        {
            GradientStopCollection gradientStopCollection = new GradientStopCollection(2);
            // FromColor sits at offset 1 and ToColor at offset 0, and the brush runs from (0,0) to
            // (1,0) in relative units. The fill therefore shades horizontally, from ToColor on the
            // left edge to FromColor on the right.
            gradientStopCollection.Add(new GradientStop(this.FromColor, 1));
            gradientStopCollection.Add(new GradientStop(this.ToColor, 0));
            LinearGradientBrush gradientBrush = new LinearGradientBrush(gradientStopCollection, new Point(0, 0), new Point(1, 0));

            Pen pen = new Pen(new SolidColorBrush(this.BorderColor), this.BorderWidth);
            if (!this.ShowBorder)
                pen = null;

            if (!this.Fill)
                gradientBrush = null;

            drawingContext.DrawRoundedRectangle(gradientBrush, pen, this.bounds, radius, radius);
        }

        /// <summary>Return as a string.
        /// </summary>
        public override String ToString()
        {
            return "RoundRectShape";
        }
    }
}
