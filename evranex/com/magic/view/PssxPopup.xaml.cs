/*
 * Shows a popup that asks for a username and password for a PSSX product, along with a thumbnail,
 * header, body text and a numbered two-item list taken from the PSS view model. On load it
 * subscribes to the view model's display and focus events, and on unload it removes the same three
 * handlers. The display event fills every field through SetValues. Key releases and Save copy the
 * typed credentials into the view model, and Cancel asks the view model to close the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;
using evranex.com.magic.config;
using evranex.com.magic.vm;
using evranex.com.utils;
using System.Windows.Automation;
using System.Windows.Input;
using System.Windows.Threading;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for PssxPopup.xaml
    /// </summary>
    public partial class PssxPopup : UserControl
    {
        #region ** DATA MEMBERS **

        /// <summary>
        /// Set in UserControl_Loaded from MainViewModel.Instance.PssVM; UserControl_Unloaded and
        /// SetValues rely on it having been set there.
        /// </summary>
        PssViewModel _objPssVM;

        #endregion

        #region ** CONSTRUCTOR **

        public PssxPopup()
        {
            InitializeComponent();

            // Each time the control turns visible, focus is queued for the username box.
            IsVisibleChanged += LoginControl_IsVisibleChanged;

            // Captions are fetched by key once, at construction, so they don't change while this
            // instance lives.
            BtnCancel.Content = CommonUtil.GetActualText("CANCEL_BUTTON_TEXT");
            pssxPasswordTxtBlock.Text = CommonUtil.GetActualText("PRODUCT_TYPE_PSSX_PASSWORD_LABEL");
            pssxUsernameTxtBlock.Text = CommonUtil.GetActualText("PRODUCT_TYPE_PSSX_USERNAME_LABEL");
            saveBtn.Content = CommonUtil.GetActualText("PRODUCT_TYPE_PSSX_USER_DETAILS_SAVE_LABEL_TEXT");
        }

        #endregion

        #region ** USERCONTROL EVENTS **

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Subscribing here and unsubscribing in Unloaded keeps one handler per load, since
                // Loaded can fire again after Unloaded. If anything throws, it is logged and the
                // popup gets no view-model events.
                _objPssVM = MainViewModel.Instance.PssVM;
                _objPssVM.DisplayPssxPopUpView += DisplayPssxPopup;
                _objPssVM.MoveFocusToPssxPassword += _objPssVM_MoveFocusToPssxPassword;
                _objPssVM.MoveFocusToPssxUserName += _objPssVM_MoveFocusToPssxUserName;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PssxPopup.xaml.cs :: UserControl_Loaded() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void _objPssVM_MoveFocusToPssxPassword(object sender, EventArgs e)
        {
            TxtPassword.Focus();
        }

        private void _objPssVM_MoveFocusToPssxUserName(object sender, EventArgs e)
        {
            TxtUsername.Focus();
        }

        private void DisplayPssxPopup(object sender, EventArgs e)
        {
            SetValues();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _objPssVM.DisplayPssxPopUpView -= DisplayPssxPopup;
            _objPssVM.MoveFocusToPssxPassword -= _objPssVM_MoveFocusToPssxPassword;
            _objPssVM.MoveFocusToPssxUserName -= _objPssVM_MoveFocusToPssxUserName;
        }

        #endregion
        #region ** FUNCTION **
        private void SetValues()
        {
            // Fixed thumbnail size in device-independent units.
            ImgGridThumbNail.Width = 136d;
            ImgGridThumbNail.Height = 176d;
            // Path is the configured thumbnail folder plus the view-model ID plus ".png"; for
            // example, ID 42 gives the folder followed by "42.png".
            string source = Config.GridThumbnailPath + _objPssVM.ID + CommonUtil.ConcatenateString(".", "png");
            ImgGridThumbNail.Source = CommonUtil.GetImageSource(source);
            LblPssHeader.Text = PssViewModel.Instance.HeaderText;
            txtPssBody1.Text = PssViewModel.Instance.BodyText1;
            txtPssBody2.Text = PssViewModel.Instance.BodyText2;

            // Number labels for the two list items; element 3 holds "two", while elements 2 and 4
            // hold the item texts.
            txtPssBodyBulletElement1.Text = CommonUtil.GetActualText("ONE") + ".";
            txtPssBodyBulletElement3.Text = CommonUtil.GetActualText("TWO") + ".";
            // This plain text is replaced by the inlines built below once Inlines.Clear runs.
            txtPssBodyBulletElement2.Text = PssViewModel.Instance.BodyBulletElement1;
            
            AutomationProperties.SetName(LblPssHeader, PssViewModel.Instance.HeaderText);
            AutomationProperties.SetName(txtPssBody1, PssViewModel.Instance.BodyText1);
            AutomationProperties.SetHelpText(ImgGridThumbNail, PssViewModel.Instance.Title);

            // The first item is built from three parts: lead-in text, then the link text with a
            // period added, then trailing text with a period added.
            Run r1 = new Run(PssViewModel.Instance.BodyBulletElement1P1);
            Run r3 = new Run(PssViewModel.Instance.BodyBulletElement1Link + ".");
            Run r2 = new Run(PssViewModel.Instance.BodyBulletElement1P2 + ".");

            Hyperlink HyperLink1 = new Hyperlink(r3);
            HyperLink1.NavigateUri = new Uri("http://" + PssViewModel.Instance.BodyBulletElement1Link);

            // A Hyperlink outside a navigation host doesn't navigate by itself, so this handler
            // opens the address.
            HyperLink1.RequestNavigate += hyperlink_RequestNavigate;

            // Clearing first stops the parts from being appended again when the popup is shown a
            // second time.
            txtPssBodyBulletElement2.Inlines.Clear();
            txtPssBodyBulletElement2.Inlines.Add(r1);
            txtPssBodyBulletElement2.Inlines.Add(HyperLink1);
            txtPssBodyBulletElement2.Inlines.Add(r2);

            txtPssBodyBulletElement4.Text = PssViewModel.Instance.BodyBulletElement2;

            // Prefills the boxes with the credentials the view model holds.
            TxtUsername.Text = PssViewModel.Instance.ProviderUserName;
            TxtPassword.Password = PssViewModel.Instance.ProviderPassword;
        }
        private void hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            CommonUtil.StartWithShell(e.Uri.ToString());
        }
        #endregion
        #region ** EVENTS **

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PssViewModel.Instance.OnClosePopup();            
        }

        /// <summary>
        /// Each key release copies the whole box content, so the view model keeps up with typing.
        /// </summary>
        private void TxtPassword_KeyUp(object sender, KeyEventArgs e)
        {
            PssViewModel.Instance.UpdatePassword(TxtPassword.Password);
        }
        private void TxtUsername_KeyUp(object sender, KeyEventArgs e)
        {
            PssViewModel.Instance.UpdateUserName(TxtUsername.Text);            
        }

        private void Save(object sender, RoutedEventArgs e)
        {
            // Both values are copied again before saving, because a change made without a key
            // release, such as a mouse paste, would otherwise be missed.
            PssViewModel.Instance.UpdateUserName(TxtUsername.Text);
            PssViewModel.Instance.UpdatePassword(TxtPassword.Password);
            PssViewModel.Instance.OnSave();
        }

        private void LoginControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // ContextIdle delays the focus call until pending layout and render work is done,
                // so the box can take focus.
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(
                () =>
                {
                    TxtUsername.Focus();
                })
                );
            }
        }
        #endregion
    }
}
