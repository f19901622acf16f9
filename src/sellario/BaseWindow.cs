/*
 * Base for the application's WPF windows, keeping a static registry of open windows and the
 * currently active one. Each window owns an ImageCache and forwards its completion event to an
 * overridable hook. Every window follows an app-wide skin name: it is applied when the window's
 * native handle is created and again on each changeAppSkin call. The registry is filled in
 * OnSourceInitialized and emptied in OnClosed, so getWindow and changeAppSkin see only windows
 * that have been shown and not yet closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Timers;
using System.Threading;
using System.Windows.Threading;

namespace sellario
{
    public class BaseWindow : Window
    {
        /// <summary>
        /// Holds windows from source initialization until close, in registration order; getWindow
        /// returns the first match in this order.
        /// </summary>
        public static List<BaseWindow> allWindows = new List<BaseWindow>();
        /// <summary>
        /// Cleared on deactivation, so it is null while no BaseWindow is active.
        /// </summary>
        public static BaseWindow curWindow = null;

        public ImageCache imageCache = new ImageCache();

        public bool isMinimize = false;
        /// <summary>
        /// The skin given to newly initialized windows, so a window opened after changeAppSkin gets
        /// the current skin.
        /// </summary>
        public static string mAppSkin = "blue";

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr window, int index, int value);
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr window, int index);
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            allWindows.Add(this);
            imageCache.OnComplate += new ImageCache.ComplateDelegate(ImageCache_OnComplate);
            // Each new window receives the current app skin as soon as its handle exists.
            changeWindowSkin(mAppSkin);
        }

        public static void changeAppSkin(string skin) 
        {
            mAppSkin = skin;
            foreach (BaseWindow w in allWindows)
            {
                w.changeWindowSkin(skin);
            }
        }

        protected virtual void changeWindowSkin(string skin)
        {
            
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            allWindows.Remove(this);
            // Drops this window's cached bitmaps and queued downloads from the shared image loader
            // before the cache reference is released.
            imageCache.finalize();
            imageCache = null;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            curWindow = this;
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            curWindow = null;
        }

        #region 委托实现

        protected virtual void ImageCache_OnComplate(Image i, string u, BitmapImage b)
        {
            
        }

        #endregion

        public virtual void onItemEvent(int eventCode, object data)
        {
            
        }

        /// <summary>
        /// Returns the first registered window that is of type T, or null when none is open.
        /// </summary>
        public static T getWindow<T>() where T : class
        {
            T ret = null;
            foreach (BaseWindow win in BaseWindow.allWindows)
            {
                if (win is T)
                {
                    ret = win as T;
                    break;
                }
            }
            return ret;
        }
        public void showAndActivate()
        {
            // 用来使窗口显示在最前面
            this.WindowState = WindowState.Normal;
            isMinimize = false;
            // Topmost lifts the window above others, and t_Elapsed clears it about 200 ms later so
            // the window then stacks normally.
            Topmost = true;
            Show();
            Activate();
            // Acts as a one-shot timer, because its handler stops it on the first tick.
            System.Timers.Timer t = new System.Timers.Timer();
            t.Interval = 200;
            t.Enabled = true;
            t.Elapsed += new ElapsedEventHandler(t_Elapsed);
        }

        private void t_Elapsed(object source, ElapsedEventArgs e)
        {
            System.Timers.Timer t = (System.Timers.Timer)source;
            t.Stop();
            // Elapsed runs on a thread-pool thread, so Topmost is changed through the window's
            // Dispatcher.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                        new ThreadStart(delegate()
                        {
                            Topmost = false;
                        }));
        }

        public void minimize()
        {
            isMinimize = true;
            // Hide takes the window off the screen entirely, unlike toTaskBar, which minimizes it;
            // both set isMinimize.
            Hide();
        }

        public void toTaskBar()
        {
            isMinimize = true;
            this.WindowState = WindowState.Minimized;
        }
    }
}
