using System.Windows.Forms;
using CefSharp;

namespace evranex.com.CefSharpHelper
{
    /// <summary>
    /// A page's alert and confirm show as the reader's own message box (no page address in the
    /// title); a prompt keeps the browser's dialog.
    /// </summary>
    public class JsDialogHandler : IJsDialogHandler
    {
        public bool OnJSDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage)
        {
            if (dialogType == CefJsDialogType.Prompt)
            {
                return false;
            }
            MessageBoxButtons objButtons = dialogType == CefJsDialogType.Confirm ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK;
            callback.Continue(System.Windows.Forms.MessageBox.Show(messageText, string.Empty, objButtons) == DialogResult.OK, string.Empty);
            return true;
        }
    }
}
