using System;
using System.Windows;
using System.Windows.Controls;
using evranex.com.magic.converter;
using evranex.com.magic.enums;
using evranex.com.magic.vm;
using evranex.com.utils;

namespace evranex.com.magic.view
{
    /// <summary>
    /// A learner's header: back to the library, assessments, assignments, notifications, sync and
    /// the user menu.
    /// </summary>
    public partial class LearnerHeaderPanel : UserControl
    {
        /// <summary>
        /// These events are static, so every subscriber hears a click from any header instance, and
        /// the sender is always null.
        /// </summary>
        public static event EventHandler BackToLibrary;
        public static event EventHandler CloseOpenedPopUps;
        public static event EventHandler DeselectLibraryIcon;

        public LearnerHeaderPanel()
        {
            InitializeComponent();
            BtnAssessment.Content = CommonUtil.GetActualText("TAB_BAR_ASSESSMENT_OPTION_TEXT");
            BtnAssignment.Content = CommonUtil.GetActualText("TAB_BAR_HOMEWORK_OPTION_TEXT");
            BtnSync.Content = CommonUtil.GetActualText("SYNC_TOOLTIP");

            // One converter instance serves both badge Visibility bindings, so changing its values
            // changes both badges.
            IntValueToVisibilityConverter converter = new IntValueToVisibilityConverter();
            converter.SetValues("0", false);
            lblAssessmentUnreadCount.SetBinding(ContentProperty, CommonUtil.GetBinding("UnreadAssessmentCount", null, MainViewModel.Instance.AssessmentManager, PropertyType.OBJECT));
            lblAssessmentUnreadCount.SetBinding(VisibilityProperty, CommonUtil.GetBinding("UnreadAssessments", converter, MainViewModel.Instance.AssessmentManager, PropertyType.OBJECT));
            lblAssignmentUnreadCount.SetBinding(ContentProperty, CommonUtil.GetBinding("UnreadAssignmentsCount", null, MainViewModel.Instance.AssignmentsManager, PropertyType.OBJECT));
            lblAssignmentUnreadCount.SetBinding(VisibilityProperty, CommonUtil.GetBinding("UnreadAssignments", converter, MainViewModel.Instance.AssignmentsManager, PropertyType.OBJECT));
        }

        private void BtnAssessment_Click(object sender, RoutedEventArgs e)
        {
            // Open popups close first, even when the network check below ends the click.
            CloseOpenedPopUps?.Invoke(null, EventArgs.Empty);
            if (!Network.IsAvailable)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                return;
            }
            // The library icon is deselected and the Home button shown only once the network check
            // has passed.
            DeselectLibraryIcon?.Invoke(null, EventArgs.Empty);
            BtnHome.Visibility = Visibility.Visible;
            AssessmentManager.Instance.OpenAssessment();
        }

        /// <summary>
        /// The homework pages of the student portal, as a notification's assignment opens them.
        /// </summary>
        private void BtnAssignment_Click(object sender, RoutedEventArgs e)
        {
            CloseOpenedPopUps?.Invoke(null, EventArgs.Empty);
            // Unlike assessments, the assignments handler runs even offline; only the library
            // deselection and the Home button depend on the network.
            if (Network.IsAvailable)
            {
                DeselectLibraryIcon?.Invoke(null, EventArgs.Empty);
                BtnHome.Visibility = Visibility.Visible;
            }
            MainViewModel.Instance.AssignmentsManager.AssignmentHeaderIconClicked(null, null);
        }

        /// <summary>
        /// Shown while the library's place is taken by assessments or assignments; goes back to the
        /// library.
        /// </summary>
        private void BtnHome_Click(object sender, RoutedEventArgs e)
        {
            // The Home button hides itself before BackToLibrary is raised; nothing here shows it
            // again until assessments or assignments open.
            BtnHome.Visibility = Visibility.Collapsed;
            BackToLibrary?.Invoke(null, EventArgs.Empty);
        }

        private void BtnSync_Click(object sender, RoutedEventArgs e)
        {
            CloseOpenedPopUps?.Invoke(null, EventArgs.Empty);
            if (!Network.IsAvailable)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
            else if (CommonUtil.PerformActionForProfileView())
            {
                MainViewModel.Instance.SyncViewModel.Sync();
            }
        }
    }
}
