/*
 * Code-behind for a WPF user control that only builds its XAML-declared interface when
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace LePaint
{
    /// <summary>
    /// CapScreenCfgToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class CapScreenCfgToolBar : UserControl
    {
        public CapScreenCfgToolBar() {
            InitializeComponent();
        }
    }
}
