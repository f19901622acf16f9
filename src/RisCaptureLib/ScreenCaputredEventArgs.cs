/*
 * Carries the finished image to ScreenCaputred handlers; Bmp is set once, in the constructor.
 */
using System;
using System.Windows.Media.Imaging;

namespace RisCaptureLib
{
    public class ScreenCaputredEventArgs : EventArgs
    {
        public BitmapSource Bmp { get; private set; }

        public ScreenCaputredEventArgs(BitmapSource bmp)
        {
            Bmp = bmp;
        }
    }
}
