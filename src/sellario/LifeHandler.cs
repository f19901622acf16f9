/*
 * Popup handler that keeps every popup out of the browser control. URLs with the video or
 * flow-template fragments open in a ChatVideoWindow. Other absolute http or https URLs go to
 * Process.Start, and anything else is dropped.
 */
using System;
using System.Linq;
using CefSharp;

namespace sellario
{
    public class LifeHandler : ILifeSpanHandler
    {

        /// <summary>
        /// Returning false lets the browser close normally.
        /// </summary>
        public bool DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            return false;
        }

        public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {
            
        }

        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
            
        }

        public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IWindowInfo windowInfo, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            newBrowser = null;

            if (targetUrl.Contains("/jalmelixVideo/") || targetUrl.Contains("/flowTemplate?"))
            {
                String winTitle = "视频会议";
                // A URL with both fragments gets the flow-template title, since that check runs
                // last.
                if (targetUrl.Contains("/flowTemplate?"))
                {
                    winTitle = "打印预览";
                }
                // The window is created through BaseWindow.curWindow's dispatcher, because this
                // callback does not run on the WPF UI thread.
                BaseWindow.curWindow.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                {
                    ChatVideoWindow.showChatVideoWindow(targetUrl, winTitle);
                }));
            }
            else
            {
                Uri popupUri;
                // Relative, malformed or non-http(s) URLs are ignored.
                if (Uri.TryCreate(targetUrl, UriKind.Absolute, out popupUri)
                    && (popupUri.Scheme == Uri.UriSchemeHttp || popupUri.Scheme == Uri.UriSchemeHttps))
                {
                    System.Diagnostics.Process.Start(targetUrl);
                }
            }

            // Returning true cancels the popup in every case, including ignored URLs.
            return true;
        }
    }
}
