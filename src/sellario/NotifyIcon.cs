/*
 * Owns the single tray icon. initShow creates it once. A left click opens or activates the quick
 * task window, and a left double click shows the main window when the user setting allows.
 * flashIcon alternates the icon with a blank one every 500 ms until stopFlashIcon, and
 * freeNotifyIcon hides and disposes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace sellario
{
    public static class NotifyIcon
    {
        private static System.Windows.Forms.NotifyIcon notifyIcon = null;
        private static System.Windows.Forms.Timer flashTimer = null;
        private static Icon blankIcon = null;
        private static bool isBlank = false;

        public static void initShow()
        {
            // Repeated calls return early, so at most one icon exists at a time.
            if (notifyIcon != null)
            {
                return;
            }
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.Icon = SystemIcons.Application;
            notifyIcon.Text = "推事本";
            notifyIcon.MouseClick += onMouseClick;
            notifyIcon.MouseDoubleClick += onMouseDoubleClick;
            notifyIcon.Visible = true;
        }

        private static void onMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                showQuickInfoWndGeneral();
            }
        }

        private static void onMouseDoubleClick(object sender, MouseEventArgs e)
        {
            bool isShowMainWnd = true;
            // The result comes entirely from the stored setting or its Define default, and is
            // false when neither parses.
            Function.getUserOperatePara(Define.notifyIconMouseEventKey, ref isShowMainWnd);
            WebMainWindow win = BaseWindow.getWindow<WebMainWindow>();
            if (e.Button == MouseButtons.Left && isShowMainWnd && win != null)
            {
                stopFlashIcon();
                win.showAndActivate();
            }
        }

        public static void showQuickInfoWndGeneral()
        {
            QuickTaskWindow wnd = BaseWindow.getWindow<QuickTaskWindow>();
            if (wnd != null)
            {
                wnd.Activate();
            }
            else
            {
                QuickTaskWindow.showQuickTaskWindow();
            }
        }

        public static void flashIcon()
        {
            if (notifyIcon == null)
            {
                return;
            }
            // The timer and the blank icon are created on the first flash and reused on later
            // ones.
            if (flashTimer == null)
            {
                // A new 16x16 bitmap is fully transparent, so the blank frame makes the icon seem
                // to disappear.
                Bitmap bmp = new Bitmap(16, 16);
                blankIcon = Icon.FromHandle(bmp.GetHicon());
                flashTimer = new System.Windows.Forms.Timer();
                flashTimer.Interval = 500;
                flashTimer.Tick += onFlashTimerTick;
            }
            flashTimer.Start();
        }

        private static void onFlashTimerTick(object sender, EventArgs e)
        {
            // If the icon is freed while it is flashing, the next tick stops the timer.
            if (notifyIcon == null)
            {
                flashTimer.Stop();
                return;
            }
            isBlank = !isBlank;
            notifyIcon.Icon = isBlank ? blankIcon : SystemIcons.Application;
        }

        public static void stopFlashIcon()
        {
            if (flashTimer != null)
            {
                flashTimer.Stop();
            }
            // Resetting the flag means the next flash starts on the blank frame, because each tick
            // flips it before drawing.
            isBlank = false;
            if (notifyIcon != null)
            {
                notifyIcon.Icon = SystemIcons.Application;
            }
        }

        public static void freeNotifyIcon()
        {
            // Flashing is stopped before the icon is hidden and disposed.
            stopFlashIcon();
            if (notifyIcon != null)
            {
                notifyIcon.Visible = false;
                notifyIcon.Dispose();
                notifyIcon = null;
            }
        }
    }
}
