/*
 * Code-behind for a WPF user control; its constructor only loads the XAML layout, which also
 * assigns any named elements.
 */
using CefSharp;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using sellario;

namespace LePaint
{
    /// <summary>
    /// CapScreenToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class CapScreenToolBar : UserControl
    {
        public CapScreenToolBar() {
            InitializeComponent();
        }
    }
}
