/*
 * Full-screen, topmost window showing the screen copy under a dim mask. A left drag marks a
 * region, drawn with GraphicsRect and left undimmed; releasing over a non-empty region opens the
 * editor on the cropped image. Esc, a right click or the time-out closes it as cancelled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LePaint;

namespace RisCaptureLib
{
    public class MaskWindow : Window
    {
        /// <summary>
        /// Non-null while the mask is open; ScreenCaputre checks it so no new capture starts over
        /// this one.
        /// </summary>
        public static MaskWindow Self;

        private ScreenCaputre screenCaputre;
        private BitmapSource screenBmp;
        private MaskLayer maskLayer = new MaskLayer();
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Drag start in window coordinates; null when no drag is under way, which the time-out and
        /// button-up handlers test.
        /// </summary>
        private Point? startPoint;
        /// <summary>
        /// Set just before the editor takes over, so onClosed does not report a cancel.
        /// </summary>
        private bool finished;

        internal MaskWindow(ScreenCaputre screenCaputre, BitmapSource screenBmp, int timeOutSeconds, Size? defaultSize)
        {
            Self = this;
            this.screenCaputre = screenCaputre;
            this.screenBmp = screenBmp;

            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.Manual;
            Topmost = true;
            ShowInTaskbar = false;
            // Covers every monitor; the virtual screen's left and top are negative when a monitor
            // lies left of or above the primary.
            Left = SystemParameters.VirtualScreenLeft;
            Top = SystemParameters.VirtualScreenTop;
            Width = SystemParameters.VirtualScreenWidth;
            Height = SystemParameters.VirtualScreenHeight;
            Cursor = Cursors.Cross;

            Grid grid = new Grid();
            // Stretch.Fill maps the pixel copy onto the window's size in device-independent units.
            grid.Children.Add(new Image { Source = screenBmp, Stretch = Stretch.Fill });
            grid.Children.Add(maskLayer);
            Content = grid;

            Loaded += onLoaded;
            Closed += onClosed;
            KeyDown += onKeyDown;
            MouseLeftButtonDown += onMouseLeftButtonDown;
            MouseMove += onMouseMove;
            MouseLeftButtonUp += onMouseLeftButtonUp;
            MouseRightButtonUp += onMouseRightButtonUp;

            // The count starts at construction; a press stops it and an empty selection restarts
            // it from zero.
            timer.Interval = TimeSpan.FromSeconds(timeOutSeconds);
            timer.Tick += onTimeOut;
            timer.Start();
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            Activate();
            Focus();
        }

        private void onTimeOut(object sender, EventArgs e)
        {
            timer.Stop();
            // While a drag is under way the time-out is dropped and the mask stays open.
            if (startPoint == null)
            {
                Close();
            }
        }

        private void onKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void onMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void onMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            timer.Stop();
            // Clamped so the selection cannot start outside the window.
            startPoint = clampPoint(e.GetPosition(this));
            // Capture keeps button-up coming here if the pointer leaves the window.
            CaptureMouse();
            updateSelection(startPoint.Value);
        }

        private void onMouseMove(object sender, MouseEventArgs e)
        {
            if (startPoint != null && e.LeftButton == MouseButtonState.Pressed)
            {
                updateSelection(clampPoint(e.GetPosition(this)));
            }
        }

        private void onMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (startPoint == null)
            {
                return;
            }
            ReleaseMouseCapture();
            // Two corners in either order give a normalized Rect, so dragging in any direction
            // works.
            Rect region = new Rect(startPoint.Value, clampPoint(e.GetPosition(this)));
            startPoint = null;

            // Pixels per window unit: a 3840-pixel copy in a 1920-unit window gives 2, so a
            // selection at x 100, 50 wide, becomes x 200, 100 pixels wide.
            double sx = screenBmp.PixelWidth / ActualWidth;
            double sy = screenBmp.PixelHeight / ActualHeight;
            int x = (int)Math.Round(region.X * sx);
            int y = (int)Math.Round(region.Y * sy);
            // Width and height are cut to what is left of the bitmap after x and y, so rounding
            // cannot cross its edge.
            int w = Math.Min((int)Math.Round(region.Width * sx), screenBmp.PixelWidth - x);
            int h = Math.Min((int)Math.Round(region.Height * sy), screenBmp.PixelHeight - y);
            // A click with no drag gives zero size: the selection is cleared, the timer restarts
            // and the mask stays open.
            if (w <= 0 || h <= 0)
            {
                maskLayer.Selection = null;
                maskLayer.InvalidateVisual();
                timer.Start();
                return;
            }

            CroppedBitmap cropped = new CroppedBitmap(screenBmp, new Int32Rect(x, y, w, h));
            cropped.Freeze();
            // From window to screen coordinates, where the editor places itself.
            region.Offset(Left, Top);
            finished = true;
            // The editor is shown before this window closes, so one capture window is open
            // throughout; StartCaputre refuses to start while either Self is set.
            EditCanvasWnd editWnd = new EditCanvasWnd(screenCaputre, cropped, region);
            editWnd.Show();
            editWnd.Activate();
            Close();
        }

        private Point clampPoint(Point pt)
        {
            return new Point(Math.Max(0, Math.Min(ActualWidth, pt.X)), Math.Max(0, Math.Min(ActualHeight, pt.Y)));
        }

        private void updateSelection(Point pt)
        {
            // Rebuilt on every move from the fixed start point; InvalidateVisual makes MaskLayer
            // redraw.
            maskLayer.Selection = new GraphicsRect(startPoint.Value.X, startPoint.Value.Y, pt.X, pt.Y, 2, Colors.Orange, 1);
            maskLayer.InvalidateVisual();
        }

        private void onClosed(object sender, EventArgs e)
        {
            timer.Stop();
            Self = null;
            if (!finished)
            {
                screenCaputre.raiseCancelled();
            }
        }

        private class MaskLayer : FrameworkElement
        {
            public GraphicsRect Selection;

            protected override void OnRender(DrawingContext drawingContext)
            {
                Geometry dim = new RectangleGeometry(new Rect(0, 0, ActualWidth, ActualHeight));
                if (Selection != null)
                {
                    // Exclude cuts the selection out of the dim geometry, so the chosen area shows
                    // the copy at full brightness.
                    dim = new CombinedGeometry(GeometryCombineMode.Exclude, dim, new RectangleGeometry(Selection.Rect));
                }
                // Black at alpha 128, about half opacity.
                drawingContext.DrawGeometry(new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)), null, dim);
                if (Selection != null)
                {
                    Selection.Draw(drawingContext);
                }
            }
        }
    }
}
