/*
 * Shows a web page from a given URL in its own window and lets the user drag, reload, minimize or
 * close it. The window can be dragged by its top 40-pixel strip. The static FullOrMin helper
 * switches any window between two modes. One is a borderless, maximized, topmost mode that stays
 * on top only while the window is active. The other is a normal bordered window, centred on its
 * current screen and then minimized.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CefSharp;
using CefSharp.Wpf;

namespace sellario
{
    /// <summary>
    /// ChatVideoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChatVideoWindow : BaseWindow
    {
        public static void showChatVideoWindow(String url, String windowTitle)
        {
            // The new window is handed straight to LocationWindow.LocationWindowCenter with its
            // title already set, so the caller keeps no reference to it.
            LocationWindow.LocationWindowCenter(new ChatVideoWindow(url) { Title = windowTitle });
        }

        public ChatVideoWindow(String url)
        {
            InitializeComponent();
            this.cefWebView.loadUrl(url);
        }

        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(this);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Dragging starts only inside the top 40 pixels and left of the right 140 pixels;
                // for an 800-wide window that is X in [0, 660) and Y in [0, 40).
                if (p.X >= 0 && p.X < (this.ActualWidth - 140) && p.Y >= 0 && p.Y < 40)
                {
                    try
                    {
                        // DragMove throws InvalidOperationException when the left button is no
                        // longer down by the time it runs; the empty catch keeps such a click from
                        // ending the app.
                        this.DragMove();
                    }
                    catch (Exception) { }
                }
            }
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
        }

        private void onReloadClick(object sender, RoutedEventArgs e)
        {
            this.cefWebView.webBrowser.Reload();
        }

        private void onMinimizeClick(object sender, RoutedEventArgs e)
        {
            FullOrMin(this, false);
        }

        private void onExitClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void onMaxsizeClick(object sender, RoutedEventArgs e)
        {
        }

        public static void FullOrMin(Window window, bool full)
        {
            if (!full)
            {
                // Topmost, border and resize mode are reset first so a window previously put in
                // full mode comes back as a normal, resizable window.
                window.Topmost = false;
                window.WindowState = WindowState.Normal;
                window.WindowStyle = WindowStyle.SingleBorderWindow;
                window.ResizeMode = ResizeMode.CanResizeWithGrip;

                var wih = new System.Windows.Interop.WindowInteropHelper(window);
                System.Windows.Forms.Screen s = System.Windows.Forms.Screen.FromHandle(wih.Handle);
                // Centres on the screen that holds the window's handle; on a 1920x1080 screen an
                // 800x600 window gets Left 560 and Top 240, so restoring it from the minimized
                // state shows it centred.
                window.Left = (s.Bounds.Width - window.Width) / 2;
                window.Top = (s.Bounds.Height - window.Height) / 2;

                window.WindowState = WindowState.Minimized;
            }
            else if (full)
            {
                window.WindowState = WindowState.Normal;
                window.WindowStyle = WindowStyle.None;
                window.ResizeMode = System.Windows.ResizeMode.NoResize;
                window.Topmost = true;

                var wih = new System.Windows.Interop.WindowInteropHelper(window);
                System.Windows.Forms.Screen s = System.Windows.Forms.Screen.FromHandle(wih.Handle);
                // Capping the size at the screen bounds makes the maximized borderless window
                // cover exactly the screen it is on.
                window.MaxWidth = s.Bounds.Width;
                window.MaxHeight = s.Bounds.Height;
                window.WindowState = WindowState.Maximized;
                // These handlers drop Topmost when the window loses activation and set it again
                // when it regains it, so other apps can come in front while it is inactive.
                window.Activated += window_Activated;
                window.Deactivated += window_Deactivated;
            }
        }

        static void window_Deactivated(object sender, EventArgs e)
        {
            var window = sender as Window;
            window.Topmost = false;
        }

        static void window_Activated(object sender, EventArgs e)
        {
            var window = sender as Window;
            window.Topmost = true;
        }
    }
}
