/*
 * Shows a small borderless window that the user can drag with the left button, and that slides off
 * a screen edge to dock there. Leaving the window while it touches the left or right edge animates
 * it out until only a 10-pixel strip stays visible. Entering it again slides it back fully on
 * screen. isAttach records whether the window is docked, and toLeft and sb carry the target and
 * the running storyboard from DoMove to its completion handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using SimpleJson;


namespace sellario
{
    /// <summary>
    /// HomeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HomeWindow : BaseWindow
    {
        
        /// <summary>
        /// Creates the window and passes it to LocationWindow.LocationWindowCenter; nothing else
        /// keeps a reference to it.
        /// </summary>
        public static void startHomeWindow()
        {
            HomeWindow homeWindow = new HomeWindow();
            LocationWindow.LocationWindowCenter(homeWindow);
        }

        public HomeWindow()
        {
            InitializeComponent();
            // Sets up the notification-area icon as soon as the window is built.
            NotifyIcon.initShow();
            
        }
        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                try
                {
                    // DragMove throws if the left button is no longer down when it runs, so the
                    // exception is swallowed.
                    DragMove();
                }
                catch (System.Exception error)
                {
                }

            }
        }
        private void Window_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        private void MouseDown_Exit(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                Close();
            }
        }

        private void MouseDown_Minimize(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                minimize();
            }
        }


        private void State_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        private void searchAddFriendButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void AddFriendButton_Click(object sender, RoutedEventArgs e)
        {

        }


        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }
        protected override void OnDeactivated(EventArgs e)
        {          
            base.OnDeactivated(e);
            
        }

        bool isAttach = false;

        /// <summary>
        /// Docks on the right when the window's right side reaches the screen width. For example,
        /// with WindowWidth 1920 and Width 300, any Left of 1620 or more slides to 1910, leaving 10
        /// pixels showing. On the left, any Left at or below 0 slides to -290.
        /// </summary>
        private void Window_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (Left >= LocationWindow.WindowWidth - Width)
            {
                DoMove(Left, LocationWindow.WindowWidth - 10);
                isAttach = true;
            }
            else if (Left <= 0)
            {
                DoMove(Left, -Width + 10);
                isAttach = true;

            }
            else
            {
                isAttach = false;
            }
        }
        double toLeft;
        /// <summary>
        /// Animates Left from one value to another over half a second. Begin with isControllable
        /// true lets sb_Completed remove the storyboard later.
        /// </summary>
        private void DoMove(double from, double to)
        {

            toLeft = to;
            sb = new Storyboard();
            DoubleAnimation doubleAni = new DoubleAnimation();
            doubleAni.From = from;
            doubleAni.To = to;
            doubleAni.Duration = TimeSpan.FromSeconds(0.5);
            Storyboard.SetTarget(doubleAni, this);
            Storyboard.SetTargetProperty(doubleAni, new PropertyPath("(Left)"));
            sb.Children.Add(doubleAni);
            sb.Completed += sb_Completed;
            sb.Begin(this, true);
        }

        Storyboard sb;
        private void sb_Completed(object sender, EventArgs e)
        {
            // Removing the storyboard drops its animated value, so Left is set to the stored
            // target right after to keep the window where the animation ended.
            sb.Remove(this);
            Left = toLeft;

        }

        /// <summary>
        /// Slides a docked window back into view: to 0 when it sits off the left edge, and
        /// otherwise flush against the right edge.
        /// </summary>
        private void Window_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isAttach)
            {
                if (Left < 0)
                {
                    DoMove(Left, 0);
                }
                else 
                {
                    DoMove(Left, LocationWindow.WindowWidth - this.Width);
                }
            }
        }

        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The result of User.Me() is not used here.
            User.Me();
        }   
    }
}
