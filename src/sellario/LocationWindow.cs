/*
 * Sizes, centres and shows WPF windows within the monitor they sit on, finding that monitor
 * through Windows Forms screen lookups on each window's native handle. Most methods look up the
 * screen again on every call, convert its bounds or working area with
 * Function.convert2DpiRectangle, and compute a size or position from the resulting Rect. The
 * static constructor fills the static fields once: the primary screen's working-area size and two
 * fixed small-screen thresholds. ResizeWindow and RestoreWindow read those thresholds to choose
 * between 80% of the working area and all of it.
 */
using System;
using System.Drawing;
using System.Windows;

namespace sellario
{
    class LocationWindow
    {
        /// <summary>
        /// Primary screen working-area size, read once when the class is first used.
        /// </summary>
        public static double WindowWidth;
        public static double WindowHeight;
        /// <summary>
        /// Sizes at or below which ResizeWindow and RestoreWindow fill the whole working area
        /// instead of 80% of it.
        /// </summary>
        public static int smallScreenWidth;
        public static int smallScreenHeight;

        public static System.Windows.Forms.Screen CurScreen(System.Windows.Window winOfTheScreen)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(winOfTheScreen).Handle;
            return System.Windows.Forms.Screen.FromHandle(hwnd);
        }

        /// <summary>
        /// Returns the raw screen bounds origin, without the conversion that the width and height
        /// getters apply.
        /// </summary>
        public static double CurScreenBoundsX(System.Windows.Window winOfTheScreen)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(winOfTheScreen).Handle;
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(hwnd);
            return screen.Bounds.X;
        }

        public static double CurScreenBoundsY(System.Windows.Window winOfTheScreen)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(winOfTheScreen).Handle;
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(hwnd);
            return screen.Bounds.Y;
        }

        /// <summary>
        /// Chooses the screen by the rectangle's top-left corner only, truncated to integers. A
        /// rect spanning two monitors therefore maps to whichever monitor holds that corner.
        /// </summary>
        public static System.Windows.Forms.Screen CurScreenWithRect(System.Windows.Rect rect)
        {
            System.Drawing.Point dpoint = new System.Drawing.Point((int)rect.Left, (int)rect.Top);
            return System.Windows.Forms.Screen.FromPoint(dpoint);
        }

        /// <summary>
        /// Uses the full screen bounds, not the working area, so taskbar space is included.
        /// </summary>
        public static double GetCurScreenWidth(System.Windows.Window winOfTheScreen)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(winOfTheScreen).Handle;
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(hwnd);
            System.Windows.Rect wrect = Function.convert2DpiRectangle(screen.Bounds);
            return wrect.Width;
        }

        public static double GetCurScreenHeight(System.Windows.Window winOfTheScreen)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(winOfTheScreen).Handle;
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(hwnd);
            System.Windows.Rect wrect = Function.convert2DpiRectangle(screen.Bounds);
            return wrect.Height;
        }

        static LocationWindow()
        {
            var workingRect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            var size = workingRect.Size;

            LocationWindow.WindowWidth = size.Width;
            LocationWindow.WindowHeight = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Size.Height;

            LocationWindow.smallScreenWidth = 1360;
            LocationWindow.smallScreenHeight = 768;
        }

        /// <summary>
        /// Centres the window on the working area of its current screen and then shows it. It reads
        /// Width and Height, not the actual size, so those must hold explicit values. Example: a
        /// working area 1920 wide at X=1920 and a window 800 wide give l=560, so Left=2480.
        /// </summary>
        public static void LocationWindowCenter(System.Windows.Window win)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(win).Handle;
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(hwnd);
            System.Windows.Rect wrect = Function.convert2DpiRectangle(screen.WorkingArea);

            double l = (wrect.Width - win.Width) / 2 ;
            double t = (wrect.Height - win.Height) / 2 ;

            win.Left = l + wrect.X;
            win.Top = t + wrect.Y;

            // Activate after Show brings the newly shown window to the front.
            win.Show();
            win.Activate();
        }

        /// <summary>
        /// Centres win on the working area of the parent's screen, not over the parent window
        /// itself.
        /// </summary>
        public static void LocationModalWindowCenter(System.Windows.Window parentWin, System.Windows.Window win)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(parentWin).Handle;
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(hwnd);
            System.Windows.Rect wrect = Function.convert2DpiRectangle(screen.WorkingArea);

            double l = (wrect.Width - win.Width) / 2 + wrect.X;
            double t = (wrect.Height - win.Height) / 2 + wrect.Y;

            win.Left = l;
            win.Top = t;

            // ShowDialog returns only after the dialog closes, so Activate runs afterwards.
            win.ShowDialog();
            win.Activate();
        }

        /// <summary>
        /// Example: a 1920x1040 working area gives 1536x832. A 1366x728 area is at or under the 768
        /// height threshold, so the window takes the full 1366x728.
        /// </summary>
        public static void ResizeWindow(System.Windows.Window win)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(win).Handle;
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(hwnd);
            System.Windows.Rect wrect = Function.convert2DpiRectangle(screen.WorkingArea);

            double dest_w = (wrect.Width * 0.8);
            double dest_h = (wrect.Height * 0.8);

            if (wrect.Width <= smallScreenWidth || wrect.Height <= smallScreenHeight)
            {
                dest_w = wrect.Width;
                dest_h = wrect.Height;
            }

            // Only assigns when the size differs, so an already correctly sized window gets no
            // size change.
            if (win.Width != dest_w || win.Height != dest_h)
            {
                win.Width = dest_w;
                win.Height = dest_h;
            }
        }

        /// <summary>
        /// Applies the same sizing rule as ResizeWindow unconditionally, then centres and shows the
        /// window. Example: a 1920x1040 area at origin 0,0 gives 1536x832 placed at Left 192, Top
        /// 104.
        /// </summary>
        public static void RestoreWindow(System.Windows.Window win)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(win).Handle;
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(hwnd);
            System.Windows.Rect wrect = Function.convert2DpiRectangle(screen.WorkingArea);

            double dest_w = (wrect.Width * 0.8);
            double dest_h = (wrect.Height * 0.8);

            if (wrect.Width <= smallScreenWidth || wrect.Height <= smallScreenHeight)
            {
                dest_w = wrect.Width;
                dest_h = wrect.Height;
            }

            win.Width = dest_w;
            win.Height = dest_h;

            double par_l = (wrect.Width - dest_w) / 2 + wrect.X;
            double par_t = (wrect.Height - dest_h) / 2 + wrect.Y;
            win.Left = par_l;
            win.Top = par_t;

            win.Show();
            win.Activate();
        }
    }
}
