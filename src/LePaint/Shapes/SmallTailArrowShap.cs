/*
 * Builds a filled arrow from a start point to an end point. The head's size follows the current
 * brush thickness, and the tail narrows to the start point. While drawing by dragging or resizing,
 * ptOrigin stays as the anchor and the end moves to the cursor, with bounds rebuilt from the two
 * points. Moving shifts both endpoints by the mouse offset. On each draw, CreateLines turns the
 * two endpoints into a seven-point outline, which Draw fills with the current brush colour.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using LePaint.Controller;
using LePaint.Serialization;
using EditCanvas.Shapes;
using System.Collections.Generic;
using System.Windows.Input;
using LePaint;

namespace LePaint.Shapes
{
    /// <summary>ArrowShapes is a line that can be drawn on a DrawingCanvas and that the user can manipulate
    /// </summary>
    public class SmallTailArrowShap : BoundaryShape
    {
        Point ptStart;
        Point ptEnd;
        int arrowTipWidth;

        public Point StartPoint
        {
            get
            {
                return ptStart;
            }
            set
            {
                ptStart = value;
            }
        }

        public Point EndPoint
        {
            get
            {
                return ptEnd;
            }
            set
            {
                ptEnd = value;
            }
        }

        [XmlElement("ArrowTipWidth")]
        public int ArrowTipWidth
        {
            get
            {
                return arrowTipWidth;
            }
            set
            {
                arrowTipWidth = value;
            }
        }

        [XmlElement("ArrowButtWidth")]
        public int ArrowButtWidth
        {
            get
            {
                return arrowButtWidth;
            }
            set
            {
                arrowButtWidth = value;
            }
        }

        /// <summary>
        /// Half of this width is placed on each side of the start point. The point constructor sets
        /// it to 0, so those two tail corners coincide with the start point. The parameterless
        /// constructor leaves it at 20.
        /// </summary>
        private int arrowButtWidth = 20;

        public SmallTailArrowShap(Point pt)
            : base(pt)
        {
            this.ShowBorder = false;
            arrowButtWidth = 0;

            // Maps brush thickness to head size: 2, 4 and 8 give 12, 20 and 27. A thickness of 3,
            // or any other value, leaves arrowTipWidth at 0, which puts every head point on the
            // end point.
            switch ((int)currentBrushThickness)
            {
                case 2: arrowTipWidth = 12; break;
                case 4: arrowTipWidth = 20; break;
                case 8: arrowTipWidth = 27; break;
                case 3: break;
            }
            
            // Places the initial arrow horizontally across the vertical middle of bounds, running
            // from its left edge to its right edge, and stores those points as the endpoints.
            ptOrigin = bounds.Location;
            ptOrigin = Common.MovePoint(ptOrigin, new Point(0, bounds.Height / 2));
            ptCurrent = Common.MovePoint(ptOrigin, new Point(bounds.Width, 0));
            StartPoint = ptOrigin;
            EndPoint = ptCurrent;


        }


        public SmallTailArrowShap()
        {
        }

        // 计算点位置

        List<Point> CreateLines(Point startPoint, Point endPoint)
        {
            // Example for a rightward arrow (angle 0) with arrowTipWidth 12 and arrowButtWidth 0.
            // Point 1 is 10.39 left of the tip and 6 below it. Points 2, 5 and 6 step up from
            // point 1 by 3, 9 and 12, so point 6 is the mirror barb and points 2 and 5 form the
            // neck. Points 3 and 4 both equal the start point.
            int angle = GetAngle(startPoint, endPoint);//求出已知两点间的角度

            // 标准点
            Point[] pArray = new Point[7];
            // The point order traces the outline: tip, one barb, neck, the two tail corners, the
            // other neck point, then the other barb.
            pArray[0] = endPoint;
            // 箭头上方/下方坐标算法，差30度
            double offset = (angle - 30) * Math.PI / 180;
            // Barb one lies arrowTipWidth back from the tip, along a direction rotated 30 degrees
            // from the arrow's own angle.
            double rOffsetX = arrowTipWidth * Math.Cos(offset);
            double rOffsetY = arrowTipWidth * Math.Sin(offset);
            pArray[1] = new Point(endPoint.X - rOffsetX, endPoint.Y - rOffsetY);

            // 中间的两个尖角
            rOffsetY = arrowTipWidth * Math.Sin((90 - angle) * Math.PI / 180) / 4;
            // This is a quarter of arrowTipWidth along the direction at 90 minus angle, which is
            // perpendicular to the arrow. It is the step from one barb toward the other across the
            // head.
            rOffsetX = arrowTipWidth * Math.Cos((90 - angle) * Math.PI / 180) / 4;
            pArray[2] = new Point(pArray[1].X + rOffsetX, pArray[1].Y - rOffsetY);
            pArray[5] = new Point(pArray[1].X + 3 * rOffsetX, pArray[1].Y - 3 * rOffsetY);
            pArray[6] = new Point(pArray[1].X + 4 * rOffsetX, pArray[1].Y - 4 * rOffsetY);

            // 箭头宽度
            rOffsetX = arrowButtWidth * Math.Sin(angle * Math.PI / 180) / 2;
            // Offsets perpendicular to the arrow by half of arrowButtWidth, giving the two tail
            // corners on either side of the start point.
            rOffsetY = arrowButtWidth * Math.Cos(angle * Math.PI / 180) / 2;
            pArray[3] = new Point(startPoint.X - rOffsetX, startPoint.Y + rOffsetY);
            pArray[4] = new Point(startPoint.X + rOffsetX, startPoint.Y - rOffsetY);

            List<Point> pList = new List<Point>();
            //绘画点
            pList.AddRange(pArray);
            return pList;
        }

        /// 通过角度来控制箭头箭侧度在画布上的方向！
        private int GetAngle(Point startPoint, Point endPoint)
        {
            // Atan2 gives the direction with Y growing downward on screen, so a drag straight down
            // yields 90. The cast truncates to whole degrees in the range -180 to 180.
            double rX = endPoint.X - startPoint.X;
            double rY = endPoint.Y - startPoint.Y;
            double angle = Math.Atan2(rY, rX);
            return (int)(180 * angle / Math.PI);
        }


        public override void MouseMove(object sender, MouseEventArgs e)
        {
            if (isResizingShape)
            {

                // While resizing, the anchor stays at ptOrigin and only the end follows the
                // cursor. Bounds are rebuilt from the two points before redrawing.
                ptCurrent = e.GetPosition(EditCanvasWnd.Self.myCanvas);

                StartPoint = ptOrigin;
                EndPoint = ptCurrent;
                bounds = Common.GetRect(ptOrigin, ptCurrent);
                RefreshDrawing();
            }
            else
            {
                base.MouseMove(sender, e);
            }
        }
        public override void DrawMouseMove(MouseEventArgs e)
        {
            ptCurrent = e.GetPosition(EditCanvasWnd.Self.myCanvas);
            // Clamps the cursor to the canvas minus BorderMargin on every side. With a width of
            // 800 and a margin of 5, X stays between 5 and 795.
            ptCurrent.X = Math.Max(EditCanvasCfg.BorderMargin(), Math.Min(EditCanvasWnd.Self.myCanvas.ActualWidth - EditCanvasCfg.BorderMargin(), ptCurrent.X));
            ptCurrent.Y = Math.Max(EditCanvasCfg.BorderMargin(), Math.Min(EditCanvasWnd.Self.myCanvas.ActualHeight - EditCanvasCfg.BorderMargin(), ptCurrent.Y));
            this.bounds = Common.GetRect(this.ptOrigin, this.ptCurrent);/////拖动时改变大小////
            StartPoint = ptOrigin;
            EndPoint = ptCurrent;
            this.RefreshDrawing();
        }

        public override void MoveShape(Point ptPrevious, Point ptCurrent)
        {
            // Only the endpoints are shifted here, and Draw reads only those, so the outline
            // follows the drag.
            Point ptOffset = new Point(ptCurrent.X - ptPrevious.X, ptCurrent.Y - ptPrevious.Y);
            StartPoint = Common.MovePoint(StartPoint, ptOffset);
            EndPoint = Common.MovePoint(EndPoint, ptOffset);
        }

        /// <summary>Draw Arrow shape using draw context.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        internal override void Draw(DrawingContext drawingContext)
        {
            List<Point> pArray = CreateLines(StartPoint, EndPoint);

            //画箭头
            Pen pen = new Pen(currentBrushColor, BorderWidth);
            // ShowBorder is false for arrows made with the point constructor, so normally only the
            // fill is drawn.
            if (!ShowBorder)
                pen = null;
            PathGeometry pge = new PathGeometry();
            PathFigure pFigure = new PathFigure();

            // The first segment goes to pArray[0] again, and each later segment adds one outline
            // point. The fill treats the figure as closed back to the tip.
            pFigure.StartPoint = pArray[0];

            foreach (Point item in pArray)
            {
                pFigure.Segments.Add(new LineSegment(item, true));
            }

            pge.Figures.Add(pFigure);

            drawingContext.DrawGeometry(currentBrushColor, pen, pge);
        }

        /// <summary>Return as a string.
        /// </summary>
        public override String ToString()
        {
            return "SmallTailArrowShap";
        }
    }
}
