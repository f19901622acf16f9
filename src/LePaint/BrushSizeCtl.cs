/*
 * Lets the user pick a brush thickness from toggle buttons whose Tag holds the size, storing the
 * choice in EditCanvasCfg.CurrentBrushThickness.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LePaint
{
    /// <summary>
    /// BrushSizeCtl.xaml 的交互逻辑
    /// </summary>
    public partial class BrushSizeCtl : UserControl
    {
        public BrushSizeCtl()
        {
            InitializeComponent();
            btn6.IsChecked = true;
        }

        private void onThicknessBtnClicked(object sender, RoutedEventArgs e)
        {
            sellario.ImageToggleButton btn = (sellario.ImageToggleButton)sender;
            // The Tag is parsed as a base-10 integer, e.g. Tag "6" gives thickness 6; a
            // non-numeric Tag throws.
            EditCanvasCfg.CurrentBrushThickness = Convert.ToInt32(btn.Tag.ToString(), 10);
        }
    }
}
