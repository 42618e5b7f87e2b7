using CefSharp;

namespace evranex.com.CefSharpHelper
{
    /// <summary>
    /// The internal browser's display handler. The browser control raises its own address and
    /// title events, so nothing is added here.
    /// </summary>
    public class DisplayHandler : IDisplayHandler
    {
        public void OnAddressChanged(IWebBrowser chromiumWebBrowser, AddressChangedEventArgs addressChangedArgs)
        {
        }

        public void OnTitleChanged(IWebBrowser chromiumWebBrowser, TitleChangedEventArgs titleChangedArgs)
        {
        }
    }
}
