using System;
using System.Windows;
using System.Windows.Controls;
using evranex.com.magic.vm;
using evranex.com.utils;

namespace evranex.com.magic.view
{
    /// <summary>
    /// The header's notifications button with the unread count; it opens the notifications popup.
    /// </summary>
    public partial class NotificationIcon : UserControl
    {
        /// <summary>
        /// Static like the header's events: any notification icon raises it, with a null sender.
        /// </summary>
        public static event EventHandler CloseOpenedPopUps;

        public NotificationIcon()
        {
            InitializeComponent();
            lblNoticificationTitle.Content = CommonUtil.GetActualText("NOTIFICATIONS_TITLE_TEXT");
        }

        private void BtnNotifications_Click(object sender, RoutedEventArgs e)
        {
            // Other popups close before this one opens, so the notifications popup is the only one
            // left open.
            CloseOpenedPopUps?.Invoke(null, EventArgs.Empty);
            NotificationItemsVM.Instance.NotificationPopUpVisibility = true;
            NotificationItemsVM.Instance.NotificationPopUpIsOpen = true;
        }
    }
}
