// Stand-in for MaskedTextBox of Xceed.Wpf.Toolkit (Extended WPF Toolkit; not served by any registry
// here): a plain TextBox, without an input mask.
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class MaskedTextBox : TextBox
    {
    }
}
