/*
 * Hosts a Windows Forms Chromium browser inside a WPF user control and lets pages call a native
 * helper object. It also copies the control's Title into the title of the window that contains it.
 * The browser is built and wired in the constructor, so loadUrl and the reload button act on that
 * one instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.ComponentModel;
using CefSharp.WinForms;
using CefSharp;

namespace sellario
{
    /// <summary>
    /// Interaction logic for CefWebView.xaml
    /// </summary>
    public partial class CefWebView : UserControl
    {
        public readonly ChromiumWebBrowser webBrowser;


        public CefWebView()
        {
            InitializeComponent();
            this.DataContext = this;

            // The browser starts with an empty address, so nothing meaningful shows until loadUrl
            // is called.
            webBrowser = new ChromiumWebBrowser("");
            webBrowser.MenuHandler = new MenuHandler();
            webBrowser.LifeSpanHandler = new LifeHandler();
            // The helper is handed this control's browser, and page scripts reach it under the
            // name NativeInterface.
            webBrowser.RegisterJsObject("NativeInterface", new NativeInterface(this.webBrowser), false);
            webBrowserContainer.Child = webBrowser;
            // Because the handler is attached here, every change to Title retitles the hosting
            // window.
            this.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Title")
                {
                    var win = Window.GetWindow(this);
                    win.Title =Title;
                }

            };

        }

        public void loadUrl(string url)
        {
            this.webBrowser.Load(url);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private string title;

        public string Title
        {
            get { return title; }
            set { PropertyChanged.ChangeAndNotify(ref title, value, () => Title ); }
        }


        private void onReloadClick(object sender, RoutedEventArgs e)
        {
            // Loads the current address again, so it reloads whatever page is showing now rather
            // than the first URL given.
            this.webBrowser.Load(this.webBrowser.Address);
        }


    }
}
