using System.Windows.Controls;


namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for ResourceItem.xaml
    /// </summary>
    public partial class ResourceItem : UserControl
    {
        /// <summary>
        /// This control has no behaviour beyond loading its XAML: a radio button that shows the
        /// ResourceItemVM's Name and Selected and runs its ItemSelect.
        /// </summary>
        public ResourceItem()
        {
            InitializeComponent();
        }
    }
}
