/*
 * Chooses at construction which section an anonymous user sees. The explore section appears only
 * when the visibility manager allows exploring and the configured current tab is "explore";
 * otherwise the library section appears.
 */
using evranex.com.magic.config;
using evranex.com.utils;
using System.Windows.Controls;


namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for AnonymousUserView.xaml
    /// </summary>
    public partial class AnonymousUserView : UserControl
    {
        public AnonymousUserView()
        {
            InitializeComponent();

            // Only the visible grid gets a child and the hidden one stays empty, so each view
            // creates just one section.
            if(ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if(Config.ExploreCurrentTab == "explore")
                {
                    ExploreSectionGrid.Visibility = System.Windows.Visibility.Visible;
                    LibrarySectionGrid.Visibility = System.Windows.Visibility.Hidden;
                    ExploreSectionGrid.Children.Add(new ExploreSection());
                }
                else
                {
                    ExploreSectionGrid.Visibility = System.Windows.Visibility.Hidden;
                    LibrarySectionGrid.Visibility = System.Windows.Visibility.Visible;
                    LibrarySectionGrid.Children.Add(new LibrarySection());
                }
            }
            else
            {
                // With exploring turned off, the library section is shown whatever tab the
                // configuration names.
                ExploreSectionGrid.Visibility = System.Windows.Visibility.Hidden;
                LibrarySectionGrid.Visibility = System.Windows.Visibility.Visible;
                LibrarySectionGrid.Children.Add(new LibrarySection());
            }
        }
    }
}
