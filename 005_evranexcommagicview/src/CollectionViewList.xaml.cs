using System.Windows.Controls;


namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for CollectionViewList.xaml
    /// </summary>
    public partial class CollectionViewList : UserControl
    {
        /// <summary>
        /// This control holds no logic beyond loading its XAML.
        /// </summary>
        public CollectionViewList()
        {
            InitializeComponent();
        }
    }
}
