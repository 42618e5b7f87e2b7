/*
 * A clickable flag for one language choice: on load it reads its item view model from DataContext
 * and shows a PNG named after the language, and a mouse-down runs that item's selection command.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using evranex.com.magic.vm;
using System.Windows;
using System.Windows.Input;
using System;

namespace evranex.com.magic.view
{
    public partial class LanguageFlag : UserControl
    {
        /// <summary>
        /// This is set in the Loaded handler so the mouse-down handler can reach the command, and
        /// it is null until Loaded fires.
        /// </summary>
        private MultiLanguageItemViewModel objMultiLanguageItemViewModel;

        public LanguageFlag()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            objMultiLanguageItemViewModel = (MultiLanguageItemViewModel)this.DataContext;
            // The path comes from the string form of Language: a value whose text is X loads
            // resources/images/X.png from the application's pack resources.
            ImgLanguage.Source = new BitmapImage(new Uri("pack://application:,,,/resources/images/" + objMultiLanguageItemViewModel.Language.ToString() + ".png", UriKind.Absolute));
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void ImgLanguage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            objMultiLanguageItemViewModel.ItemSelect.Execute(null);
        }
    }
}
