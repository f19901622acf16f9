/*
 * A shape laid out in a bounding rectangle, drawn in canvas coordinates from the element's origin.
 * The brush and thickness are taken from EditCanvasCfg when the shape is made. While drawing,
 * ptOrigin is the anchor and ptCurrent follows the mouse; bounds spans the two.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using EditCanvas.Shapes;

namespace LePaint.Shapes
{
    public abstract class BoundaryShape : LeShape
    {
        /// <summary>
        /// In myCanvas coordinates; this is what LeRectangle and OvalShape draw.
        /// </summary>
        protected Rect bounds;
        protected Point ptOrigin;
        protected Point ptCurrent;
        protected Point ptPrevious;
        protected Brush currentBrushColor;
        protected double currentBrushThickness;
        protected bool isResizingShape;

        protected BoundaryShape()
        {
            // Colour and thickness are copied at creation, so reassigning the EditCanvasCfg values
            // later does not change shapes already made.
            currentBrushColor = EditCanvasCfg.CurrentBrushColor;
            currentBrushThickness = EditCanvasCfg.CurrentBrushThickness;
            SolidColorBrush solid = currentBrushColor as SolidColorBrush;
            // A brush that is not a SolidColorBrush falls back to red for BorderColor, FromColor
            // and ToColor.
            BorderColor = solid != null ? solid.Color : Colors.Red;
            FromColor = BorderColor;
            ToColor = BorderColor;
            BorderWidth = currentBrushThickness;
        }

        protected BoundaryShape(Point pt)
            : this()
        {
            ptOrigin = pt;
            ptCurrent = pt;
            bounds = new Rect(pt, pt);
        }

        public bool ShowBorder { get; set; }

        public bool Fill { get; set; }

        public Color FromColor { get; set; }

        public Color ToColor { get; set; }

        public Color BorderColor { get; set; }

        public double BorderWidth { get; set; }

        protected Pen OutlinePen
        {
            // Built from the copied brush and thickness, not from BorderColor or BorderWidth, and
            // made anew on each call.
            get { return new Pen(currentBrushColor, currentBrushThickness); }
        }

        internal virtual void Draw(DrawingContext drawingContext)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Draw(drawingContext);
        }

        public void RefreshDrawing()
        {
            // Invalidating makes WPF call OnRender, and through it Draw, again.
            InvalidateVisual();
        }

        public override void MouseDown(Object sender, MouseButtonEventArgs e)
        {
            ptPrevious = e.GetPosition(EditCanvasWnd.Self.myCanvas);
        }

        public override void MouseMove(Object sender, MouseEventArgs e)
        {
            // Moves only a selected shape while the left button is held; ptPrevious advances each
            // step, so each offset is the step since the last event, e.g. (10,10) to (13,8) moves
            // by (3,-2).
            if (Selected && e.LeftButton == MouseButtonState.Pressed)
            {
                Point pt = e.GetPosition(EditCanvasWnd.Self.myCanvas);
                MoveShape(ptPrevious, pt);
                ptPrevious = pt;
                RefreshDrawing();
            }
        }

        public override void DrawMouseMove(MouseEventArgs e)
        {
            ptCurrent = e.GetPosition(EditCanvasWnd.Self.myCanvas);
            // Rebuilt from the fixed anchor on each move, so dragging up or left works: anchor
            // (50,50) and mouse (20,80) give a rectangle at (20,50), 30 by 30.
            bounds = Common.GetRect(ptOrigin, ptCurrent);
            RefreshDrawing();
        }

        public virtual void MoveShape(Point ptPrevious, Point ptCurrent)
        {
            Vector offset = ptCurrent - ptPrevious;
            bounds.Offset(offset);
            // The anchor moves with the bounds, so a later DrawMouseMove still spans from the
            // moved origin.
            ptOrigin = Common.MovePoint(ptOrigin, new Point(offset.X, offset.Y));
        }
    }
}
