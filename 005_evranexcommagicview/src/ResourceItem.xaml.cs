using System.Windows.Controls;


namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for ResourceItem.xaml
    /// </summary>
    public partial class ResourceItem : UserControl
    {
        /// <summary>
        /// This control has no behaviour beyond loading its XAML, which declares no content.
        /// </summary>
        public ResourceItem()
        {
            InitializeComponent();
        }
    }
}
