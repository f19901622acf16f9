/*
 * Shows the shared brush colour on a preview button and copies the background of any clicked
 * colour button into both the preview and EditCanvasCfg.CurrentBrushColor.
 */
using System.Windows;
using System.Windows.Controls;

namespace LePaint
{
    /// <summary>
    /// BrushColorCtl.xaml 的交互逻辑
    /// </summary>
    public partial class BrushColorCtl : UserControl
    {
        public BrushColorCtl()
        {
            InitializeComponent();
            // Start from whatever colour is already in the shared config, so reopening the control
            // shows the colour the canvas is using.
            curColorBtn.Background = EditCanvasCfg.CurrentBrushColor;
        }

        private void onColorBtnClicked(object sender, RoutedEventArgs e)
        {
            sellario.ImageButton btn = (sellario.ImageButton)sender;
            curColorBtn.Background = btn.Background;
            EditCanvasCfg.CurrentBrushColor = curColorBtn.Background;
        }
    }
}
