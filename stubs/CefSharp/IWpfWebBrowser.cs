// Stand-in for the CefSharp WPF browser interface, which NuGet here does not serve.
namespace CefSharp.Wpf
{
    public interface IWpfWebBrowser : IWebBrowser
    {
    }
}
