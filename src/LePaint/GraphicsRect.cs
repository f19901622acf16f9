/*
 * Draws a rectangle as a faint grey fill with an orange outline, then lets the base class draw on
 * top. Hit testing is a point-in-rectangle check. The edges and style values are stored in the
 * base class's fields.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;


namespace LePaint
{    
    public class GraphicsRect : GraphicsRectBase
    {
        public GraphicsRect( double left, double top, double right, double bottom, double lineWidth, Color objectColor,double actualScale)
        {
            RectLeft = left;
            RectTop = top;
            RectRight = right;
            RectBottom = bottom;
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.graphicsActualScale = actualScale;
        }


        /// <summary>
        /// A 100 by 100 square at the origin, black, with line width 1 and scale 1.
        /// </summary>
        public GraphicsRect():this(0,0,100,100,1,Colors.Black,1) { }

        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }

            // An alpha of 10 out of 255 keeps the fill almost see-through, and the outline uses
            // ActualLineWidth rather than the raw width passed in.
            drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(10,222,222,222)), new Pen(Brushes.Orange,ActualLineWidth), this.Rect);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            return this.Rect.Contains(point);
        }
    }
}
