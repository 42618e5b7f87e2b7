/*
 * Base form for URL dialogs: no minimize box, at least 900 by 675 pixels.
 */
using System.Drawing;
using System.Windows.Forms;
namespace evranex.com.magic.WindowFormAndBrowser
{
  public abstract class BaseDialog : Form
  {
    public abstract void Open(string strURL);
    
    protected BaseDialog()
    {
      MinimizeBox = false;
      MinimumSize = new Size(900, 675);
    }
  }
}
