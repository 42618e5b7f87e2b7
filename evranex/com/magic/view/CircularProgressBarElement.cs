using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace evranex.com.magic.view
{
    /// <summary>
    /// The download progress of the product in the DataContext (its DownloadedPercentage).
    /// </summary>
    public class CircularProgressBarElement : UserControl
    {
        public CircularProgressBarElement()
        {
            ProgressBar objBar = new ProgressBar { Maximum = 100, Height = 6 };
            objBar.SetBinding(RangeBase.ValueProperty, "DownloadedPercentage");
            Content = objBar;
        }
    }
}
