// Stand-in for the Adobe Acrobat ActiveX control's interop wrapper (not served by any registry
// here). A plain stand-in for the ActiveX control: it keeps the document address, the toolbar
// setting and the saved control state, and shows no document.
using System.ComponentModel;
using System.Windows.Forms;

namespace AxAcroPDFLib
{
    public class AxAcroPDF : Control, ISupportInitialize
    {
        private bool _bShowToolbar = true;

        public string src { get; set; }
        public AxHost.State OcxState { get; set; }

        public void setShowToolbar(bool On)
        {
            _bShowToolbar = On;
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
