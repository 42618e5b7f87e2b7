/*
 * Clicking anywhere on the item's grid runs the bound SortItemVM's ItemSelect command with no
 * parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using evranex.com.magic.vm;

namespace evranex.com.magic.view
{
    public partial class SortItem : UserControl
    {
        public SortItem()
        {
            InitializeComponent();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (DataContext as SortItemVM).ItemSelect.Execute(null);
        }
    }
}
