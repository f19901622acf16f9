/*
 * A semi-transparent white overlay (alpha 0xB0 out of 0xFF) with a centred "logging in" text. It
 * is built entirely in code, with no XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace sellario
{
    public class LoadingMask : UserControl
    {
        public LoadingMask()
        {
            Background = new SolidColorBrush(Color.FromArgb(0xB0, 0xFF, 0xFF, 0xFF));
            Content = new TextBlock
            {
                Text = "正在登录...",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
        }
    }
}
