using System.Windows;
using System.Windows.Controls;
using FocusVMLib;


namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for CollectionViewList.xaml
    /// </summary>
    public partial class CollectionViewList : UserControl
    {
        /// <summary>
        /// The list and its buttons are bound to the CollectionsViewModel in XAML.
        /// </summary>
        public CollectionViewList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A collection's name box takes the focus its view model asks for (a new collection's,
        /// once its row is there).
        /// </summary>
        private void TxtName_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox txtName = (TextBox)sender;
            txtName.Loaded -= TxtName_Loaded;
            ((IFocusMover)txtName.DataContext).MoveFocus += (s, args) => txtName.Focus();
        }
    }
}
