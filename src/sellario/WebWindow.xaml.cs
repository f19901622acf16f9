/*
 * Shows a URL in an embedded web view and exposes a NativeInterface object, built around that
 * view's browser, to its scripts. showWebWindow creates the window and passes it to
 * LocationWindow.LocationWindowCenter; on Loaded, the stored URL is loaded and the object
 * registered.
 */
using System.Windows;
using System.Windows.Controls;

namespace sellario
{
    /// <summary>
    /// WebWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WebWindow : BaseWindow
    {
        /// <summary>
        /// Set only by the url constructor; the parameterless one leaves it null, and Loaded passes
        /// it on unchanged.
        /// </summary>
        private string mUrl;
        public static void showWebWindow(string url)
        {
            WebWindow webWindow = new WebWindow(url);
            LocationWindow.LocationWindowCenter(webWindow);
        }

        public WebWindow(string url)
        {
            this.mUrl = url;
            InitializeComponent();
        }

        public WebWindow()
        {
            InitializeComponent();
        }

        private void WebWindow_Loaded(object sender, RoutedEventArgs e)
        {
            cefWebView.loadUrl(this.mUrl);
            // Scripts reach the object under the name "NativeInterface"; it wraps the same browser
            // it is registered on.
            cefWebView.webBrowser.RegisterJsObject("NativeInterface", new NativeInterface(cefWebView.webBrowser), true);
        }
    }
}
