namespace CefSharp
{
    /// <summary>
    /// The reader's own popup handler: a page that would open a new window opens the address in
    /// its own browser instead.
    /// </summary>
    public class LifeSpanHandler : ILifeSpanHandler
    {
        public bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, bool userGesture)
        {
            chromiumWebBrowser.Load(targetUrl);
            return true;
        }
    }
}
