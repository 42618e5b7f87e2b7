using System;
using System.Windows.Forms;
using evranex.com.CefSharpHelper;

namespace CefSharp
{
    /// <summary>
    /// The reader's own request handler (the browser files name it CefSharp.RequestHandler): each
    /// navigation is offered to Navigating, which may cancel it, and a posted navigation gets its
    /// body from ResourceRequestHandler.
    /// </summary>
    public class RequestHandler : IRequestHandler
    {
        public event EventHandler<WebBrowserNavigatingEventArgs> Navigating;

        public event Action<IWebBrowser, CefTerminationStatus> RenderProcessTerminated;

        public bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            WebBrowserNavigatingEventArgs e = new WebBrowserNavigatingEventArgs(new Uri(request.Url), string.Empty);
            Navigating?.Invoke(this, e);
            return e.Cancel;
        }

        public IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload)
        {
            return isNavigation ? new ResourceRequestHandler() : null;
        }

        public void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status)
        {
            RenderProcessTerminated?.Invoke(chromiumWebBrowser, status);
        }
    }
}
