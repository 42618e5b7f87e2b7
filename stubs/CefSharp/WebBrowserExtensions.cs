// Stand-in for the CefSharp browser engine (not served by any registry here): the script calls
// the reader makes on a browser, which pass to its main frame. A plain stand-in for a renderer:
// the frame runs no script.
using System.Threading.Tasks;

namespace CefSharp
{
    public static class WebBrowserExtensions
    {
        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
            browser.GetMainFrame().ExecuteJavaScriptAsync(script);
        }

        public static Task<JavascriptResponse> EvaluateScriptAsync(this IWebBrowser browser, string script)
        {
            return browser.GetMainFrame().EvaluateScriptAsync(script);
        }
    }
}
