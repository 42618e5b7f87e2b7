/*
 * Chooses which section the student view hosts and tears it down on unload. At construction, a new
 * ExploreSection goes into the explore grid only when the visibility manager enables the explore
 * view and the configured tab is "explore"; otherwise a new LibrarySection goes into the library
 * grid, and the other grid is collapsed. On unload, the handler unsubscribes itself and empties
 * the root grid, logging any failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using evranex.com.magic.config;
using evranex.com.utils;
using System.Windows.Threading;
using System.Diagnostics;
using System.Windows.Controls.Primitives;

namespace evranex.com.magic.view
{
    public partial class StudentView : UserControl
    {
        public StudentView()
        {
            InitializeComponent();

            //hide explore and show library when current show page is not explore and hide library
            if(ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                // Only the exact string "explore" picks this branch; any other value, including
                // null, shows the library.
                if (Config.ExploreCurrentTab == "explore")
                {
                    ExploreSectionGrid.Visibility = Visibility.Visible;
                    LibrarySectionGrid.Visibility = Visibility.Collapsed;
                    ExploreSectionGrid.Children.Add(new ExploreSection());
                }
                else
                {
                    ExploreSectionGrid.Visibility = Visibility.Collapsed;
                    LibrarySectionGrid.Visibility = Visibility.Visible;
                    LibrarySectionGrid.Children.Add(new LibrarySection());
                }
            }
            else
            {
                ExploreSectionGrid.Visibility = Visibility.Collapsed;
                LibrarySectionGrid.Visibility = Visibility.Visible;
                LibrarySectionGrid.Children.Add(new LibrarySection());
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribing first keeps this cleanup from running again on a later unload.
                Unloaded -= UserControl_Unloaded;
                if (this.Content != null)
                {
                    // The cast throws if the root content is not a Grid; the catch below logs
                    // that.
                    Grid userControllGrid = (Grid) this.Content;
                    if (userControllGrid != null)
                    {
                        if (userControllGrid.Children.Count > 0)
                        {
                            userControllGrid.Children.Clear();
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // Exceptions are logged, not rethrown, so unloading never fails outward.
                HandleException.ExceptionLogging(Config.LogFile, "StudentView.xaml.cs :: UserControl_Unloaded() " + e1.Message, e1.StackTrace, Config.WriteLog);
            }
        }
    }
}
