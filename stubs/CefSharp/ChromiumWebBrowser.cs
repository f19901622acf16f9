// Stand-in for the CefSharp WinForms browser control, which NuGet here does not serve: a plain control that tracks the address and registered objects.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly Dictionary<string, object> jsObjects = new Dictionary<string, object>();

        public ChromiumWebBrowser(string address)
        {
            Address = address;
        }

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public string Address { get; private set; }

        public IContextMenuHandler MenuHandler { get; set; }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public void RegisterJsObject(string name, object objectToBind, bool isAsync)
        {
            jsObjects[name] = objectToBind;
        }

        public void Load(string url)
        {
            Address = url;
            // Nothing is loaded; FrameLoadEnd simply fires on the next timer tick.
            Timer loaded = new Timer { Interval = 1 };
            loaded.Tick += (sender, e) =>
            {
                loaded.Dispose();
                FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(url));
            };
            loaded.Start();
        }

        public void Reload()
        {
            Reload(false);
        }

        public void Reload(bool ignoreCache)
        {
            Load(Address);
        }

        public void Stop()
        {
        }

        public void ExecuteScriptAsync(string script)
        {
            // Prints the script rather than running it in a page as CefSharp does.
            Console.WriteLine(script);
        }
    }
}
