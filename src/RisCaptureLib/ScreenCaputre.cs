/*
 * Starts a capture: copies the whole virtual screen, then opens the mask for choosing a region.
 * The editor that follows hands the finished image back here, and ScreenCaputred carries it out;
 * closing either window without finishing raises ScreenCaputreCancelled.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using LePaint;

namespace RisCaptureLib
{
    public class ScreenCaputre
    {
        public event EventHandler<ScreenCaputredEventArgs> ScreenCaputred;

        public event EventHandler ScreenCaputreCancelled;

        public ScreenCaputre()
        {
        }

        public void StartCaputre(int timeOutSeconds, Size? defaultSize)
        {
            // One capture at a time: a call while the mask or the editor is open returns without
            // doing anything.
            if (MaskWindow.Self != null || EditCanvasWnd.Self != null)
            {
                return;
            }
            // The screen is copied before the mask is shown, so the mask does not appear in the
            // copy.
            MaskWindow mask = new MaskWindow(this, copyScreen(), timeOutSeconds, defaultSize);
            mask.Show();
            mask.Activate();
        }

        internal void raiseCaputred(BitmapSource bmp)
        {
            // Nothing is raised when no handler is attached; the same holds for raiseCancelled.
            if (ScreenCaputred != null)
            {
                ScreenCaputred(this, new ScreenCaputredEventArgs(bmp));
            }
        }

        internal void raiseCancelled()
        {
            if (ScreenCaputreCancelled != null)
            {
                ScreenCaputreCancelled(this, EventArgs.Empty);
            }
        }

        private static BitmapSource copyScreen()
        {
            // Bounds of all monitors in pixels; X and Y are negative when a monitor lies left of
            // or above the primary.
            System.Drawing.Rectangle area = System.Windows.Forms.SystemInformation.VirtualScreen;
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(area.Width, area.Height))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                {
                    // Copies from the virtual screen's corner to the bitmap's origin.
                    g.CopyFromScreen(area.X, area.Y, 0, 0, area.Size);
                }
                // GetHbitmap makes a GDI bitmap that this code owns; the finally block frees it
                // with DeleteObject even if the conversion throws.
                IntPtr hBitmap = bmp.GetHbitmap();
                try
                {
                    BitmapSource source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    // Frozen so it cannot change and can be read from any thread.
                    source.Freeze();
                    return source;
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
