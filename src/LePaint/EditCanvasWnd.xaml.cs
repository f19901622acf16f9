/*
 * Edits a captured region: the cropped screen image lies under a drawing canvas and a text layer,
 * with the tool bars in a popup below. The chosen tool draws on myCanvas or places text; undo
 * takes back the newest item; done renders the region with its drawing and hands it to
 * ScreenCaputre. Closing any other way counts as cancelled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LePaint.Controller;
using LePaint.Shapes;
using RisCaptureLib;

namespace LePaint
{
    /// <summary>
    /// EditCanvasWnd.xaml 的交互逻辑
    /// </summary>
    public partial class EditCanvasWnd : Window
    {
        /// <summary>
        /// Set in the constructor and cleared in onClosed; ScreenCaputre checks it to refuse a
        /// second capture, and the shapes read myCanvas through it to get mouse positions.
        /// </summary>
        public static EditCanvasWnd Self;

        private ScreenCaputre screenCaputre;
        private BitmapSource regionBmp;
        private XMLShapes xmlShapes = new XMLShapes();
        /// <summary>
        /// Undo stack in order of creation: each entry is either a drawn shape or the textLayer
        /// itself, which stands for a text entry that textLayer.undo takes back.
        /// </summary>
        private List<object> history = new List<object>();
        private ToggleButton[] toolBtns;
        private ToggleButton currentTool;
        private LeShape drawingShape;
        /// <summary>
        /// False from mouse down until the first move with the button held, so a click without a
        /// drag puts nothing on the canvas or in history.
        /// </summary>
        private bool drawingShapeAdded;
        /// <summary>
        /// Set only by onDoneClick just before it closes the window, so onClosed can tell a
        /// finished edit from a cancelled one.
        /// </summary>
        private bool finished;

        internal EditCanvasWnd(ScreenCaputre screenCaputre, BitmapSource regionBmp, Rect region)
        {
            Self = this;
            InitializeComponent();
            this.screenCaputre = screenCaputre;
            this.regionBmp = regionBmp;
            // region is in screen coordinates, already offset by the mask window's position, so
            // the window sits exactly over the chosen area.
            Left = region.Left;
            Top = region.Top;
            Width = region.Width;
            Height = region.Height;
            bgImage.Source = regionBmp;

            toolBtns = new ToggleButton[] { toolBar.arrowBtn, toolBar.brushBtn, toolBar.textBtn, toolBar.ellipseBtn, toolBar.rectBtn };
            foreach (ToggleButton btn in toolBtns)
            {
                btn.Click += onToolBtnClick;
            }
            toolBar.btn2.Click += onUndoClick;
            toolBar.btn7.Click += onCancelClick;
            toolBar.btn8.Click += onDoneClick;
            textLayer.MouseLeftButtonDown += onTextLayerMouseDown;
            textLayer.MouseMove += textLayer.textLayerMouseMove;
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            toolPopup.IsOpen = true;
            Activate();
            Focus();
        }

        private void onClosed(object sender, EventArgs e)
        {
            toolPopup.IsOpen = false;
            Self = null;
            if (!finished)
            {
                screenCaputre.raiseCancelled();
            }
        }

        private void onKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void onToolBtnClick(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = (ToggleButton)sender;
            // Clicking the checked tool again unchecks it and leaves no tool; the loop unchecks
            // every other tool, so at most one stays checked.
            currentTool = btn.IsChecked == true ? btn : null;
            foreach (ToggleButton other in toolBtns)
            {
                if (other != btn)
                {
                    other.IsChecked = false;
                }
            }
            // The text layer takes mouse input only while the text tool is chosen.
            textLayer.IsHitTestVisible = currentTool == toolBar.textBtn;
        }

        private LeShape createShape(Point pt)
        {
            if (currentTool == toolBar.arrowBtn)
            {
                return new SmallTailArrowShap(pt);
            }
            if (currentTool == toolBar.brushBtn)
            {
                return new TrackShape(pt);
            }
            if (currentTool == toolBar.ellipseBtn)
            {
                return new OvalShape(pt);
            }
            if (currentTool == toolBar.rectBtn)
            {
                return new LeRectangle(pt);
            }
            // No tool or the text tool gives null, and myCanvas then ignores the press.
            return null;
        }

        private void myCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            drawingShape = createShape(e.GetPosition(myCanvas));
            drawingShapeAdded = false;
            if (drawingShape != null)
            {
                drawingShape.DrawMouseDown(e);
                // Capturing keeps move and button-up events coming to myCanvas when the pointer
                // leaves it mid-drag.
                myCanvas.CaptureMouse();
            }
        }

        private void myCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (drawingShape == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            drawingShape.DrawMouseMove(e);
            if (!drawingShapeAdded)
            {
                drawingShapeAdded = true;
                // The shape joins the canvas, xmlShapes and history together on its first move, so
                // undo can remove it from all three.
                myCanvas.Children.Add(drawingShape);
                xmlShapes.Add(drawingShape);
                history.Add(drawingShape);
            }
        }

        private void myCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (drawingShape != null)
            {
                myCanvas.ReleaseMouseCapture();
                drawingShape = null;
            }
        }

        private void onTextLayerMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Read before the call, since TextLayer_MouseDown may change it; the text layer goes
            // into history only for a press made while no text box was being edited.
            bool adding = !textLayer.hasTextBoxEditing();
            textLayer.TextLayer_MouseDown(sender, e);
            if (adding)
            {
                history.Add(textLayer);
            }
        }

        private void onUndoClick(object sender, RoutedEventArgs e)
        {
            if (history.Count == 0)
            {
                return;
            }
            object last = history[history.Count - 1];
            history.RemoveAt(history.Count - 1);
            // Anything in history that is not a shape is the text layer.
            LeShape shape = last as LeShape;
            if (shape != null)
            {
                myCanvas.Children.Remove(shape);
                xmlShapes.Remove(shape);
            }
            else
            {
                textLayer.undo();
            }
        }

        private void onCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void onDoneClick(object sender, RoutedEventArgs e)
        {
            textLayer.SetTextBoxFocusNoCursor();
            // Layout is brought up to date so the ActualWidth and ActualHeight used for the dpi
            // are current.
            regionGrid.UpdateLayout();
            // Example: a bitmap 200 pixels wide shown in a grid 100 units wide gives 192 dpi, so
            // the 100-unit grid renders onto all 200 pixels at the capture's own resolution.
            int w = regionBmp.PixelWidth;
            int h = regionBmp.PixelHeight;
            RenderTargetBitmap bmp = new RenderTargetBitmap(w, h, 96.0 * w / regionGrid.ActualWidth, 96.0 * h / regionGrid.ActualHeight, PixelFormats.Pbgra32);
            bmp.Render(regionGrid);
            // Frozen so handlers get an unchangeable bitmap usable from any thread.
            bmp.Freeze();
            // Set before Close so onClosed raises no cancel; the result is raised only after the
            // window has closed.
            finished = true;
            Close();
            screenCaputre.raiseCaputred(bmp);
        }
    }
}
