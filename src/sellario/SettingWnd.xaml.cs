/*
 * Settings window that keeps a column of side buttons in step with a scrollable stack of setting
 * panels. Clicking a button highlights it in the current skin colour and scrolls to its panel,
 * whose offset is the sum of the heights of the panels above it. Scrolling works out which panel
 * is at the top and highlights the button at the same index, then passes the event on to the
 * hotkey panel. Buttons are matched to panels by position, so the order of children in btnRoot and
 * scrollViewContentRoot must agree.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace sellario
{
    /// <summary>
    /// client setting窗口交互逻辑
    /// </summary>
    
    public partial class SettingWnd : BaseWindow
    {
        public SettingWnd()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Nothing is done on a skin change; the highlight colour is read again from mAppSkin on
        /// every click and scroll.
        /// </summary>
        protected override void changeWindowSkin(string skin)
        {
        }

        private void onSettingBtnClick(object sender, RoutedEventArgs e)
        {
            string colorName = "";
            // colorName is filled in by reference but not used; only the RGB string is turned into
            // a brush.
            string rgbColor = Function.converterColorNameToRgbStr(BaseWindow.mAppSkin, ref colorName);

            foreach (var item in btnRoot.Children)
            {
                if (item == sender)
                {
                    BrushConverter conv = new BrushConverter();
                    ((Button)item).Background = (Brush)conv.ConvertFromString(rgbColor);
                }
                else
                {
                    BrushConverter conv = new BrushConverter();
                    ((Button)item).Background = (Brush)conv.ConvertFromString("#FFFFFF");
                }
            }

            // Captions are matched by exact text, and any caption not matched falls through to the
            // last branch, which scrolls past the first three panels.
            Button btn = (Button)sender;
            if (btn.Content.ToString().Equals("通用设置"))
            {
                scrollView.ScrollToVerticalOffset(0);
            }
            else if (btn.Content.ToString() == ("通知设置"))
            {
                // For example, a login panel 300 high puts the notification panel at offset 300.
                scrollView.ScrollToVerticalOffset(lginSetCtl.ActualHeight);
            }
            else if (btn.Content.ToString() == ("热键设置"))
            {
                scrollView.ScrollToVerticalOffset(lginSetCtl.ActualHeight + ntfySetCtl.ActualHeight);
            }
            else
            {
                scrollView.ScrollToVerticalOffset(lginSetCtl.ActualHeight + ntfySetCtl.ActualHeight + hotKeySetCtl.ActualHeight);
            }
        }

        private void onScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            int nIdx = 0;
            double h = 0.0;
            // This is the largest offset the view can reach; at that point the last panel may
            // never reach the top, so its button is picked directly.
            double threshold = scrollViewContentRoot.ActualHeight - scrollView.ActualHeight;
            if (e.VerticalOffset >= threshold)
            {
                nIdx = scrollViewContentRoot.Children.Count - 1;
            }
            else
            {
                // Adds up heights until the total passes the offset: with heights 300 and 200 and
                // offset 350, the first pass gives h=300 and nIdx=1, and the second gives h=500 >
                // 350, so index 1 is chosen.
                foreach (FrameworkElement item in scrollViewContentRoot.Children)
                {
                    h += item.ActualHeight;
                    if (e.VerticalOffset < h)
                    {
                        break;
                    }
                    else
                    {
                        ++nIdx;
                    }
                }
            }
            string colorName = "";
            string rgbColor = Function.converterColorNameToRgbStr(BaseWindow.mAppSkin, ref colorName);
            updateBtnBackground(nIdx, rgbColor);
            hotKeySetCtl.onScrollChanged(sender, e);
        }
        private void onExitClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void updateBtnBackground(int idx,string rgbColor)
        {
            for (int i = 0; i < btnRoot.Children.Count;++i)
            {
                // Each child of btnRoot is cast to ImageButton, so the column must hold only
                // those.
                ImageButton button = (ImageButton)btnRoot.Children[i];
                if (idx == i)
                {
                    BrushConverter conv = new BrushConverter();
                    button.Background = (Brush)conv.ConvertFromString(rgbColor);
                    button.Foreground = (Brush)conv.ConvertFromString("#FFFFFF");
                }
                else
                {
                    BrushConverter conv = new BrushConverter();
                    button.Background = (Brush)conv.ConvertFromString("#FFFFFF");
                    button.Foreground = (Brush)conv.ConvertFromString("#000000");
                }
            }

        }
    }
}
