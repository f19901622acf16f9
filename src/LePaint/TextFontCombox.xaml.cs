/*
 * Fills the font-size drop-down and writes each chosen size to EditCanvasCfg.CurrentFont, as a
 * System.Drawing font measured in points.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LePaint
{
    /// <summary>
    /// TextFontCombox.xaml 的交互逻辑
    /// </summary>
    public partial class TextFontCombox : UserControl
    {
        public TextFontCombox()
        {
            InitializeComponent();

            // Lists 8 to 12 in steps of one, then 14 to 22 in steps of two. Index 6 is 16, and
            // setting it raises SelectionChanged, so CurrentFont is already set to size 16 at
            // startup.
            for (int i = 0; i < 5; ++i) {
                fontCombox.Items.Add((i + 8).ToString());
            }

            for (int i = 0; i < 5; ++i)
            {
                fontCombox.Items.Add((i * 2 + 14).ToString());
            }

            fontCombox.SelectedIndex = 6;
        }

        private void fontCombox_Selected(object sender, RoutedEventArgs e) {
            ComboBox combo = (ComboBox)sender;
            // Every item is a string of decimal digits, so base-10 parsing succeeds for each
            // listed size.
            EditCanvasCfg.CurrentFont = new System.Drawing.Font("", Convert.ToInt16(combo.SelectedItem.ToString(), 10));
        }

    }
}
