/*
 * Shows a web page in a Gecko browser inside a dialog and swaps failed loads for a local error
 * page. Open records the requested URL and navigates. A navigation error or an uninitialized
 * document triggers LaunchErrorPage, which writes a redirect page to the temp folder and opens it.
 * After load, page alerts become native message boxes. New-window requests are cancelled and
 * handled natively: HTML opens in this browser, PDFs open in PDFDialog, and other content goes to
 * the shell. Closing the form unhooks the handlers and disposes the browser.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Gecko;
using Gecko.Events;
using evranex.com.magic.config;
using evranex.com.magic.vm.externalComponents;
using evranex.com.utils;
using Win32Exception = System.ComponentModel.Win32Exception;

namespace evranex.com.magic.WindowFormAndBrowser
{
  public class BrowserDialog : BaseDialog
  {
    /// <summary>
    /// Set once the error page has been shown and never reset, so each dialog shows the error page
    /// at most once.
    /// </summary>
    private bool bErrorScreenDisplayed;
    /// <summary>
    /// The URL the caller asked for, kept so the error page can name it; LoadURL's own call to Open
    /// overwrites it with the launcher address.
    /// </summary>
    private string _strLaunchURL;
    private System.ComponentModel.IContainer components;
    protected ExtendedGeckoWebBrowser browser;

    public BrowserDialog()
    {
      InitializeComponent();
      browser.ProgressChanged += Browser_ProgressChanged;
      browser.NavigationError += Browser_NavigationError;
    }

    private void Browser_NavigationError(object sender, GeckoNavigationErrorEventArgs e)
    {
      // Failures on about:blank are ignored so a blank page does not trigger the error screen.
      if (e.Uri == "about:blank")
        return;
      LaunchErrorPage();
    }

    private void Browser_ProgressChanged(object sender, GeckoProgressEventArgs e)
    {
      // Goes on only while the document is still uninitialized and no error page has been shown;
      // the non-short-circuit & evaluates both sides.
      if (!(browser.DomDocument.ReadyState == "uninitialized" & !bErrorScreenDisplayed))
        return;
      LaunchErrorPage();
    }

    private void LaunchErrorPage()
    {
      if (bErrorScreenDisplayed)
        return;
      bErrorScreenDisplayed = true;
      LoadURL("file:///" + Config.URLErrorHTML + "?header=" +
              CommonUtil.GetActualText("UNABLE_TO_LOAD_URL") + "&url=" +
              Uri.EscapeDataString(_strLaunchURL));
    }

    public override void Open(string strURL)
    {
      _strLaunchURL = strURL;
      browser.Navigate(strURL);
    }

    /// <summary>
    /// Navigates through a temp-folder launcher.html whose script sets window.location; only
    /// backslashes in the target are rewritten.
    /// </summary>
    private void LoadURL(string strFilePath)
    {
      var stringBuilder = new System.Text.StringBuilder();
      stringBuilder.Append("<html>");
      stringBuilder.Append("<head>");
      stringBuilder.Append("<script>");
      stringBuilder.Append("window.location='");
      stringBuilder.Append(strFilePath.Replace('\\', '/'));
      stringBuilder.Append("';");
      stringBuilder.Append("</script>");
      stringBuilder.Append("</head>");
      stringBuilder.Append("</html>");
      var launcherPath = GetLauncherPath();
      File.Exists(launcherPath);
      StreamWriter streamWriter = null;
      try
      {
        File.Exists(launcherPath);
        streamWriter = new StreamWriter(launcherPath);
        streamWriter.WriteLine(stringBuilder.ToString());
        streamWriter.Close();
      }
      catch (Exception ex)
      {
        HandleException.ExceptionLogging(Config.LogFile,
          "BaseLauncher OpenLauncherWithQueryString() " + ex.Message, ex.StackTrace, Config.WriteLog);
      }
      finally
      {
        streamWriter?.Dispose();
      }
      Open("file:///" + launcherPath);
    }

    /// <summary>
    /// Always the temp folder, which is created first if needed.
    /// </summary>
    private string GetLauncherPath()
    {
      CommonUtil.CreateDirectory(Path.GetTempPath());
      return Path.GetTempPath() + "launcher.html";
    }

    /// <summary>
    /// Registers a listener for 'alert' message events so the overridden page alert shows a native
    /// message box, then attaches the remaining handlers once the form has loaded.
    /// </summary>
    private void OnDialogWindowLoad(object sender, EventArgs e)
    {
      browser.AddMessageEventListener("alert", strMessge => { CommonUtil.ShowMessage(strMessge); });
      browser.Load += Browser_Load;
      browser.DocumentCompleted += Browser_DocumentCompleted;
      browser.DomClick += GeckoBrowserDomClick;
      browser.CreateWindow += Browser_CreateWindow;
    }

    private void Browser_CreateWindow(object sender, GeckoCreateWindowEventArgs e)
    {
      // Gecko's own common-dialog and print-progress windows may open; every other popup is
      // cancelled.
      if (e.Uri == "chrome://global/content/commonDialog.xul" ||
          e.Uri == "chrome://global/content/printProgress.xul")
        return;
      e.Cancel = true;
      // Popups that are not HTTP or HTTPS are only cancelled.
      if (e.Uri.IndexOf("http://") <= -1 && e.Uri.IndexOf("https://") <= -1)
        return;
      e.Cancel = true;
      var strArray = e.Uri.Split('.');
      if (strArray[strArray.Length - 1] != "pdf")
      {
        if (!(WebRequest.Create(e.Uri) is HttpWebRequest httpWebRequest))
          return;
        HttpWebResponse response;
        try
        {
          // The request blocks until the server answers; on a WebException any error response is
          // closed, the failure is logged, and the popup is dropped.
          response = httpWebRequest.GetResponse() as HttpWebResponse;
        }
        catch (WebException ex)
        {
          ex.Response?.Close();
          HandleException.ExceptionLogging(Config.LogFile,
            "BrowserDialog :: Browser_CreateWindow() " + ex.Message, ex.StackTrace, Config.WriteLog);
          return;
        }
        if (response == null)
          return;
        NavigateOrOpen(response, e.Uri);
      }
      else
        CheckForAdobeReaderInstalled(e.Uri);
    }

    private void Browser_DocumentCompleted(object sender, EventArgs e)
    {
      try
      {
        var launcherPath = GetLauncherPath();
        if (browser.Url.AbsolutePath != launcherPath && browser.Url.AbsolutePath != "blank")
          File.Exists(launcherPath);
      }
      catch (Exception ex)
      {
        HandleException.ExceptionLogging(Config.LogFile,
          "BrowserDialog :: Browser_DocumentCompleted() " + ex.Message, ex.StackTrace, Config.WriteLog);
      }
      // Injects ExternalInterface and the alert override after every completed document, because a
      // new page discards the scripts of the previous one.
      OverrideAlert();
    }

    private void Browser_Load(object sender, DomEventArgs e)
    {
      // Turns off the built-in context menu on every DOM load event.
      browser.NoDefaultContextMenu = true;
    }

    private void NavigateOrOpen(HttpWebResponse response, string uri)
    {
      // Content types containing text/html open in this browser; anything else goes to the shell,
      // only error 1155 is shown to the user, and the response is closed afterwards.
      if (response.ContentType.IndexOf("text/html") > -1)
        browser.Navigate(uri);
      else
        try
        {
          CommonUtil.StartWithShell(uri);
        }
        catch (Win32Exception ex)
        {
          if (ex.NativeErrorCode == 1155)
            CommonUtil.ShowMessage(ex.Message);
        }
      response.Close();
    }

    private void CheckForAdobeReaderInstalled(string url)
    {
      // Shows the PDF in a modal PDFDialog sized by the full-screen setting, or asks the user to
      // download a reader when none is installed.
      if (PDFManager.Instance.IsAdobeReaderInstalled())
      {
        var pdfDialog = new PDFDialog();
        pdfDialog.Icon = new System.Drawing.Icon(CommonUtil.GetImageStreamFromAppResources(Config.FavIcon));
        pdfDialog.Open(url);
        pdfDialog.StartPosition = FormStartPosition.CenterScreen;
        pdfDialog.Text = Config.ApplicationName;
        pdfDialog.ShowInTaskbar = false;
        var form = pdfDialog;
        if (Config.ChildWindowFullScreenMode)
          form.WindowState = FormWindowState.Maximized;
        else
          form.WindowState = FormWindowState.Normal;
        pdfDialog.ShowDialog();
      }
      else
        PDFManager.Instance.AskForReaderDownload();
    }

    /// <summary>
    /// Handlers are removed before the browser is disposed so no event reaches a disposed control.
    /// </summary>
    private void OnWindowClose(object sender, FormClosedEventArgs e)
    {
      browser.DomClick -= GeckoBrowserDomClick;
      browser.DocumentCompleted -= Browser_DocumentCompleted;
      browser.CreateWindow -= Browser_CreateWindow;
      browser.ProgressChanged -= Browser_ProgressChanged;
      browser.NavigationError -= Browser_NavigationError;
      browser.Dispose();
    }

    private void GeckoBrowserDomClick(object sender, DomEventArgs e)
    {
      // Gives keyboard focus to the page on every click.
      browser.WebBrowserFocus.Activate();
    }

    private void OverrideAlert()
    {
      browser.AddExternalInterface();
      browser.OverrideAlert();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.browser = new evranex.com.magic.WindowFormAndBrowser.ExtendedGeckoWebBrowser();
      this.SuspendLayout();

      this.browser.Dock = System.Windows.Forms.DockStyle.Fill;
      this.browser.Location = new System.Drawing.Point(0, 0);
      this.browser.Margin = new System.Windows.Forms.Padding(0);
      this.browser.Name = "browser";
      this.browser.Size = new System.Drawing.Size(884, 637);
      this.browser.TabIndex = 1;
      this.browser.UseHttpActivityObserver = false;

      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(884, 637);
      this.Controls.Add(this.browser);
      this.Name = "BrowserDialog";
      this.Text = "Dialog";
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnWindowClose);
      this.Load += new System.EventHandler(this.OnDialogWindowLoad);
      this.ResumeLayout(false);
    }
  }
}
