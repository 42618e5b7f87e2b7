using evranex.com.magic.config;
using evranex.com.magic.converter;
using evranex.com.magic.enums;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for NotificationPopUp.xaml
    /// </summary>
    public partial class NotificationPopUp : UserControl
    {
        #region Private Data members
        /// <summary>
        /// dVerticalOffSet is the scroll offset where the current touch drag began; dHeight is the
        /// last offset asked for during that drag.
        /// </summary>
        private double dVerticalOffSet = 0;
        /// <summary>
        /// This is set after the first Loaded, so the placement rectangle is assigned only once
        /// even if the control is loaded again.
        /// </summary>
        private bool _flag;
        private double dHeight;
        #endregion

        public NotificationPopUp()
        {
            InitializeComponent();
            this.IsVisibleChanged += MyControl_IsVisibileChanged;
            this.KeyUp += HandleEsc;
			TxtNoNotifications.Text = CommonUtil.GetActualText("ALERT_NOTIFICATIONS_NOT_AVAILABLE_MSG");
            LblMarkAllAsRead.Text= CommonUtil.GetActualText("MARK_ALL_AS_READ_BUTTON_TEXT");
            LblNotifications.Text = CommonUtil.GetActualText("NOTIFICATIONS_TITLE_TEXT");
        }

        #region Events

        /// <summary>
        /// Both events are static and are raised with a null sender.
        /// </summary>
        public static event EventHandler MarkRead;
        public static event EventHandler NotiPopupClosed;

        #endregion

        #region Private Methods

        /// <summary>
        /// On loading the control, the opacity of mark all as read is calculated and kept.
        /// The visibility of the labels in the notification panel are also conveyed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (NotificationPopup == null)
                NotificationPopup = FindName("NotificationPopup") as Popup;
            DecideMarkAllReadOpacity();
            NotificationItemVM.DisableMarkAllAsRead += NotificationItemVM_DisableMarkAllAsRead;
            NotificationItem.DisableMarkAllAsRead += NotificationItemVM_DisableMarkAllAsRead;
            BoolToVisibilityConverter newConverter = new BoolToVisibilityConverter();

            LblNotifications.SetBinding(VisibilityProperty, CommonUtil.GetBinding("ExploreViewVisibility", newConverter, ComponentVisibilityManager.Instance, PropertyType.OBJECT));
            if (!_flag)
            {
                // The result is a zero-size rectangle at the origin.
                Point topLeftpoint = new Point(), bottomRightPoint = new Point();

                topLeftpoint.X = 0;
                bottomRightPoint.Y = 0;
                Rect popuppoint = new Rect(topLeftpoint, bottomRightPoint);
                this.NotificationPopup.PlacementRectangle = popuppoint;
                _flag = true;
            }
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                LblMarkAllAsRead.Margin = new Thickness(0, 0, 18, 0);
                LblMarkAllAsRead.HorizontalAlignment = HorizontalAlignment.Right;
            }
        }

        /// <summary>
        /// On unloading the control, it stops listening for read state changes and releases the popup.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            NotificationItemVM.DisableMarkAllAsRead -= NotificationItemVM_DisableMarkAllAsRead;
            NotificationPopup = null;
        }

        /// <summary>
        /// Decides the opacity of Mark all as read if all notifications are read.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotificationItemVM_DisableMarkAllAsRead(object sender, EventArgs e)
        {
            DecideMarkAllReadOpacity();
        }

        /// <summary>
        /// Decides based on the notification collection's items read or unread that we should make the sign visible or hidden.
        /// </summary>
        private void DecideMarkAllReadOpacity()
        {
            // Any unread item gives full opacity and a hand cursor. With all items read, or no
            // items, the label is dimmed to 0.5 with an arrow cursor. This only changes looks;
            // MarkAllAsRead does its own unread check.
            if (NotificationItemsVM.Instance.Notifications.FirstOrDefault(item => !item.Read) != null)
            {
                LblMarkAllAsRead.Opacity = 1;
                GrdMarkAllAsRead.Cursor = Cursors.Hand;
            }
            else
            {
                LblMarkAllAsRead.Opacity = 0.5;
                GrdMarkAllAsRead.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// On action triggered, open/close state of notification popup, selected notification state 
        /// is intimated to notification popup window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnActionTriggered(object sender, EventArgs e)
        {
            NotificationItemsVM.Instance.NotificationPopUpIsOpen = false;
        }

        /// <summary>
        /// Once the popup is closed, it resets the popup visibility and raises the closed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotificationPopup_Closed(object sender, EventArgs e)
        {
            // StaysOpen is False, so this also runs when the user clicks outside. Clearing IsOpen
            // writes back to NotificationPopUpIsOpen through the TwoWay binding.
            NotificationItemsVM.Instance.NotificationPopUpVisibility = false;
            NotificationPopup.IsOpen = false;
            NotiPopupClosed?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Manipulation starts in the notification pop up and sets this control as the manipulation container
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewerNotifications_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Translations are measured in this control's coordinates. Handled keeps the starting
            // event from going further up.
            e.ManipulationContainer = this;
            e.Handled = true;
        }

        /// <summary>
        /// Manipulation delta event of notification pop up, scrolls the notifications by the vertical translation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewerNotifications_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // The cumulative drag is subtracted from the starting offset, so dragging down scrolls
            // up. For example, a start of 120 with the finger 50 lower gives 70.
            dHeight = dVerticalOffSet - e.CumulativeManipulation.Translation.Y;
            ScrollViewerNotifications.ScrollToVerticalOffset(dHeight);
            // This stays true for the whole drag and is cleared on completion.
            NotificationItemsVM.Instance.NotificationManipulation = true;
        }

        /// <summary>
        /// Manipulation completed event of notification pop up, keeps the reached offset within the scrollable range
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewerNotifications_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // The next drag starts from an offset clamped to the range 0 to ExtentHeight minus
            // ViewportHeight. For example, an extent of 800 and a viewport of 300 give a maximum
            // of 500, so a dHeight of 620 is stored as 500.
            dVerticalOffSet = dHeight;

            if (dVerticalOffSet < 0)
                dVerticalOffSet = 0;
            else if (dVerticalOffSet > (ScrollViewerNotifications.ExtentHeight - ScrollViewerNotifications.ViewportHeight))
                dVerticalOffSet = ScrollViewerNotifications.ExtentHeight - ScrollViewerNotifications.ViewportHeight;

            NotificationItemsVM.Instance.NotificationManipulation = false;

        }
        /// <summary>
        /// Marks all notifications as read when the user clicks on Mark all as read
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Label_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MarkAllAsRead();
        }

        private void MarkAllAsRead()
        {
            // MarkRead is raised on every activation, before the unread check, even when nothing
            // is unread.
            MarkRead?.Invoke(null, EventArgs.Empty);
            // Offline, only the local count, the label and the stored data are updated.
            if (!Network.IsAvailable)
            {
                if (NotificationItemsVM.Instance.UnreadNotifications > 0)
                {
                    #region DB Persisting

                    // The count is zeroed and the label dimmed here directly, without waiting for
                    // DisableMarkAllAsRead.
                    NotificationItemsVM.Instance.UnreadNotifications = 0;
                    this.LblMarkAllAsRead.Opacity = 0.5;
                    this.GrdMarkAllAsRead.Cursor = Cursors.Arrow;
                    NotificationItemVM notifItem = new NotificationItemVM();
                    notifItem.UpdatePersistentDataInOfflineMode();

                    #endregion
                }
            }
            else
            {
                /// if network is available, marks all unread items as read
                /// and updates db status accordingly
                if (NotificationItemsVM.Instance.UnreadNotifications > 0)
                {
                    // A new NotificationItemVM runs MarkAllClicked, and its Title becomes the list
                    // tooltip.
                    NotificationItemVM notficationItemVM = new NotificationItemVM();
                    notficationItemVM.MarkAllClicked.Execute(null);
                    this.NotificationsItemsControl.ToolTip = notficationItemVM.Title;
                    NotificationItemsVM.Instance.UnreadNotifications = 0;
                    this.LblMarkAllAsRead.Opacity = 0.5;
                    this.GrdMarkAllAsRead.Cursor = Cursors.Arrow;
                    this.NotificationsItemsControl.ToolTip = notficationItemVM.Title;
                    notficationItemVM.UpdatePersistentDataInOfflineMode();
                }
            }

        }

        /// <summary>
        /// Notification PopUp displayed with the visibility of the pop-up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyControl_IsVisibileChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                Dispatcher.BeginInvoke
                    (
                    DispatcherPriority.ContextIdle, new System.Action(() =>
                    {

                        // Focus is moved only while the view model reports the popup as visible.
                        if (NotificationItemsVM.Instance.NotificationPopUpVisibility)
                        {
                            NotificationPopup.Focus();

                        }
                    }));
            }
        }

        /// <summary>
        /// Notification PopUp opened with focus based on number of notifications present
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotificationPopup_Opened(object sender, EventArgs e)
        {
            // With notifications present, focus goes to the Mark all as read row so that Return or
            // Space activates it. An empty list focuses the scroll viewer instead.
            if (NotificationItemsVM.Instance.Notifications.Count > 0)
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                GrdMarkAllAsRead.Focus();
                Keyboard.Focus(LblMarkAllAsRead);
            }
            else
                Keyboard.Focus(ScrollViewerNotifications);
        }

        /// <summary>
        /// Keydown event for the Mark all as read grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GrdMarkAllAsRead_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                MarkAllAsRead();
            }
        }

        /// <summary>
        /// This method handles the Escape key press event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleEsc(object sender, KeyEventArgs e)
        {
            // This listens on KeyUp for the whole control. Closing the popup here runs
            // NotificationPopup_Closed, which resets the view model flags.
            if (e.Key == Key.Escape)
            {
                if (NotificationPopup.IsOpen)
                {
                    NotificationPopup.IsOpen = false;
                }
            }
        }

        #endregion

    }
}
