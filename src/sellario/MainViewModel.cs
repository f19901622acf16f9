/*
 * Holds a browser reference and a title as notifying properties, and pushes every title change
 * into the application's main window title with a fixed prefix.
 */
using System.ComponentModel;
using System.Windows;
using CefSharp.Wpf;
namespace sellario
{
    public class MainViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private IWpfWebBrowser webBrowser;
        private string title;

        public IWpfWebBrowser WebBrowser
        {
            get { return webBrowser; }
            set { PropertyChanged.ChangeAndNotify(ref webBrowser, value, () => WebBrowser); }
        }

        public string Title
        {
            get { return title; }
            set { PropertyChanged.ChangeAndNotify(ref title, value, () => Title); }
        }

        public MainViewModel()
        {
            this.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Title")
                {
                    // Setting Title to "Home", for example, makes the main window read
                    // "CefSharp.MinimalExample.Wpf - Home".
                    Application.Current.MainWindow.Title = "CefSharp.MinimalExample.Wpf - " + Title;
                }
            };
        }
    }
}
