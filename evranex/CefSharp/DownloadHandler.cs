using System.IO;

namespace CefSharp
{
    /// <summary>
    /// The reader's own download handler: a file a page downloads is saved as URLFileName in
    /// URLDownloadPath; with no folder set, the user picks the place in the save dialog.
    /// </summary>
    public class DownloadHandler : IDownloadHandler
    {
        public string URLDownloadPath { get; set; }
        public string URLFileName { get; set; }

        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            string strFileName = string.IsNullOrEmpty(URLFileName) ? downloadItem.SuggestedFileName : URLFileName;
            bool bShowDialog = string.IsNullOrEmpty(URLDownloadPath);
            callback.Continue(bShowDialog ? strFileName : Path.Combine(URLDownloadPath, strFileName), bShowDialog);
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem)
        {
        }
    }
}
