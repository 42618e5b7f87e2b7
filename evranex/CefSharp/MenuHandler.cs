namespace CefSharp
{
    /// <summary>
    /// The reader's own context-menu handler: pages show no right-click menu.
    /// </summary>
    public class MenuHandler : IContextMenuHandler
    {
        public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IMenuModel model)
        {
            model.Clear();
        }
    }
}
