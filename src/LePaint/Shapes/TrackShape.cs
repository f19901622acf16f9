/*
 * Records a freehand stroke. Every mouse move while drawing appends the cursor position, clamped
 * inside the canvas margin, and then redraws. Draw joins the recorded points with straight
 * segments and strokes them in the current brush colour and thickness, without fill.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Xml.Serialization;
using LePaint.Controller;
using LePaint.Serialization;

namespace LePaint.Shapes
{
    /// <summary>TrackShape inherits Shape.  It represents a track tools shape
    /// </summary>
    internal class TrackShape : BoundaryShape
    {
        private Point ptStart;
        private Point ptEnd;

        /// <summary>Gets or sets the start point of the shape.
        /// </summary>
        public Point StartPoint
        {
            get { return ptStart; }
            set { ptStart = value; }
        }

        /// <summary>Gets or sets the end point of the shape.
        /// </summary>
        public Point EndPoint
        {
            get { return ptEnd; }
            set { ptEnd = value; }
        }

        /// <summary>
        /// Points are kept in recording order. The constructor's point goes into StartPoint, not
        /// into this list, so the stroke begins at the first recorded move.
        /// </summary>
        private List<Point> points = new List<Point>();

        /// <summary>Create a new instance of TrackShape.
        /// </summary>
        public TrackShape(Point pt)
            : base(pt)
        {
            ShowBorder = false;
            StartPoint = pt;
        }

        /// <summary>Draw a track shape on the drawing canvas as the mouse is moved.
        /// </summary>
        /// <param name="e">The mouse event arguments.</param>
        public override void DrawMouseMove(MouseEventArgs e)
        {
            ptCurrent = e.GetPosition(EditCanvasWnd.Self.myCanvas);
            ptCurrent.X = Math.Max(EditCanvasCfg.BorderMargin(), Math.Min(EditCanvasWnd.Self.myCanvas.ActualWidth - EditCanvasCfg.BorderMargin(), ptCurrent.X));
            ptCurrent.Y = Math.Max(EditCanvasCfg.BorderMargin(), Math.Min(EditCanvasWnd.Self.myCanvas.ActualHeight - EditCanvasCfg.BorderMargin(), ptCurrent.Y));

            // Every move event adds one point, so point density follows the mouse event rate
            // rather than the distance moved.
            points.Add(ptCurrent);

            this.RefreshDrawing();
        }

        /// <summary>Draw the track shape using draw context.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        internal override void Draw(DrawingContext drawingContext)
        {
            if (points.Count == 0)
            {
                return;
            }
            PathGeometry pge = new PathGeometry();
            PathFigure pFigure = new PathFigure();

            // Nothing is drawn before the first recorded move. The first segment has zero length,
            // since the loop starts at that same point.
            pFigure.StartPoint = points[0];

            foreach (Point item in points)
            {
                pFigure.Segments.Add(new LineSegment(item, true));
            }
            Pen pen = new Pen(currentBrushColor, currentBrushThickness);

            pge.Figures.Add(pFigure);

            // A null brush leaves the path unfilled, so it reads as a line even where it crosses
            // itself.
            drawingContext.DrawGeometry(null, pen, pge);
        }
    }
}
