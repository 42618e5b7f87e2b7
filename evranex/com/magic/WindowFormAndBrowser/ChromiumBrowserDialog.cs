/*
 * A maximized, fixed-border Chromium window with JavaScript enabled and an empty start address;
 * LoadUrl points it at a page, and WndProc swallows double-clicks on the caption.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;

namespace evranex.com.magic.WindowFormAndBrowser
{
  public class ChromiumBrowserDialog : Form
  {
    private ChromiumWebBrowser browser;
    /// <summary>
    /// Non-client left double-click; WndProc consumes it so double-clicking the title bar cannot
    /// change the maximized window's size.
    /// </summary>
    private const int WM_NCLBUTTONDBLCLK = 163;
    private System.ComponentModel.IContainer components;
    
    public ChromiumBrowserDialog()
    {
      InitializeComponent();
      MinimizeBox = false;
      MaximizeBox = false;
      WindowState = FormWindowState.Maximized;
      TopMost = false;
      BringToFront();
      // The settings are built before the browser so JavaScript is on from the first load.
      var browserSettings = new BrowserSettings(false);
      browserSettings.Javascript = CefState.Enabled;
      browser = new ChromiumWebBrowser(string.Empty, null)
      {
        Dock = DockStyle.Fill,
        BrowserSettings = browserSettings,
        UseWaitCursor = true,
      };
      Controls.Add(browser);
    }
    
    public void LoadUrl(string url)
    {
      browser.Load(url);
    }
    
    protected override void WndProc(ref Message m)
    {
      if (m.Msg == WM_NCLBUTTONDBLCLK)
      {
        m.Result = IntPtr.Zero;
      }
      else
      {
        base.WndProc(ref m);
      }
    }
    
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }
    
    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.components = new System.ComponentModel.Container();
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(365, 550);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Text = "ChromiumBrowserDialog";
      this.ResumeLayout(false);
    }
  }
}
