/*
 * Shows a PDF in an embedded AcroPDF ActiveX control with its toolbar hidden, and disposes the
 * control when the form closes.
 */
using System;
using System.Windows.Forms;

namespace evranex.com.magic.WindowFormAndBrowser
{
    public partial class PDFDialog : BaseDialog
    {
        public PDFDialog()
        {
            InitializeComponent();
            this.FormClosing += OnFormClosing;
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Detaches itself so disposal happens once.
            this.FormClosing -= OnFormClosing;
            this.reader.Dispose();
        }

        public override void Open(String strURL)
        {
            this.reader.src = strURL;
            this.reader.setShowToolbar(false);
        }
    }
}
