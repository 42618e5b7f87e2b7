using CefSharp;

namespace evranex.com.CefSharpHelper
{
    /// <summary>
    /// The internal browser's keyboard handler: every key goes on to the page.
    /// </summary>
    public class KeyboardHandler : IKeyboardHandler
    {
        public bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            return false;
        }
    }
}
