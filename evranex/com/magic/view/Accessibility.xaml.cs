/*
 * Accessibility settings panel with localized texts, a toggle tied by hand to
 * ComponentVisibilityManager.Accessibility, and a close button that hides the popup and raises the
 * static HideAccessibility event.
 */
using evranex.com.magic.config;
using evranex.com.magic.converter;
using evranex.com.magic.enums;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Windows;
using System.Windows.Controls;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for Accessibility.xaml
    /// </summary>
    public partial class Accessibility : UserControl
    {
        public static event EventHandler HideAccessibility;

        public Accessibility()
        {
            InitializeComponent();
            IsVisibleChanged += LoginControl_IsVisibleChanged;
            // The toggle's initial state is copied from the setting when the control is created.
            if (ComponentVisibilityManager.Instance.Accessibility)
            {
                TbTitleAuthorVisibility.IsChecked = true;
            }
            else
            {
                TbTitleAuthorVisibility.IsChecked = false;
            }

            accessibilityTxtBlock.Text = CommonUtil.GetActualText("ACCESSIBILITY_INFO");
            accessibilityMenuTxt.Text = CommonUtil.GetActualText("ACCESSIBILITY_MENU_TEXT");
            accessibilitySettingsTxtBlock.Text = CommonUtil.GetActualText("ACCESSIBILITY_SETTINGS_TEXT");

        }
        void LoginControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Focus is deferred to ContextIdle priority so it is set after the newly visible
                // panel has finished layout and rendering.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(() =>
                {
                    accessibilitySettingsTxtBlock.Focus();

                }));
            }
        }
        #region Title Info
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Hides the popup through the shared visibility flag before notifying
            // HideAccessibility subscribers, who receive a null sender.
            ComponentVisibilityManager.Instance.AccessibilityPopupVisibility = false;
            if (HideAccessibility != null)
            {
                HideAccessibility(null, System.EventArgs.Empty);
            }
            
        }

        private void TbTitleAuthorVisibility_Click(object sender, RoutedEventArgs e)
        {
           
            // Flips the stored setting instead of reading the toggle's IsChecked, then calls
            // SavePersistenLogInData.
            ComponentVisibilityManager.Instance.Accessibility = !ComponentVisibilityManager.Instance.Accessibility;
            LoginVM.Instance.SavePersistenLogInData();
            

        }

        #endregion
    }
}
