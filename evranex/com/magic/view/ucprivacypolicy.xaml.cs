/*
 * Shows the privacy policy as RTF in a rich text box with a back button. On load it picks a policy
 * file next to the application, loads it into rtb, sets the whole text to size 15, and exposes the
 * plain text as automation help text. The back button, by click or Return/Space, clears
 * PrivacyPolicyViewVisibility and, unless the my-resources back button is visible, raises the
 * static HidePrivacyPolicy event. Touch scrolling uses two fields: each delta scrolls relative to
 * the gesture's start offset, and completion stores a clamped offset for the next gesture. Focus
 * goes to the back button when the control becomes visible or when LanConfigurationInfo raises its
 * own HidePrivacyPolicy while the view is shown.
 */
using evranex.com.magic.config;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Diagnostics;
using System.Printing;
using evranex.com.magic.model;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for UcPrivacyPolicy.xaml
    /// </summary>
    public partial class UcPrivacyPolicy : UserControl
    {
        /// <summary>
        /// Static event raised by OnBackClick with a null sender and EventArgs.Empty.
        /// </summary>
        public static event EventHandler HidePrivacyPolicy;
        /// <summary>
        /// dVerticalOffSet is the scroll offset a touch gesture starts from; dHeight is the latest
        /// offset requested during the gesture.
        /// </summary>
        double dVerticalOffSet, dHeight;
        public UcPrivacyPolicy()
        {
            InitializeComponent();
            IsVisibleChanged += LoginControl_IsVisibleChanged;
            LanConfigurationInfo.HidePrivacyPolicy += LanConfigurationInfo_HidePrivacyPolicy;
            BtnBack.ToolTip = CommonUtil.GetActualText("BACK_TO_LIBRARY_TOOLTIP");
            privacyPolicyGrid.ToolTip = CommonUtil.GetActualText("OPTION_PRIVACY_POLICY_LABEL");
        }

        /// <summary>
        /// Moves focus to the back button if the Privacy Policy screen is shown.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LanConfigurationInfo_HidePrivacyPolicy(object sender, EventArgs e)
        {
            if (ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility)
            {
                Keyboard.Focus(BtnBack);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string strFile;
                // An empty or null language picks "Privacy Policy.rtf"; any non-empty language
                // picks the en-US file.
                if (string.IsNullOrEmpty(MultiLanguageViewModel.Instance.GetLanguage()))
                {
                    // Removing "\bin\Debug" makes a build run from that folder read the file two
                    // levels up; other paths are unchanged.
                    strFile = Config.ApplicationPath.Replace("\\bin\\Debug", "") + "\\Privacy Policy.rtf";
                }
                else
                {
                    strFile = Config.ApplicationPath.Replace("\\bin\\Debug", "") + "\\Privacy Policy_en-US.rtf";
                }

                // If the file is missing, rtb keeps its existing content, and the help text and
                // heading are still set.
                if (File.Exists(strFile))
                {
                    // The range spans the whole document, so Load replaces everything already in
                    // it.
                    TextRange txtRange = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                    FileStream fstream = new FileStream(strFile, FileMode.Open, FileAccess.Read);
                    txtRange.Load(fstream, DataFormats.Rtf);
                    fstream.Close();
                }

                // The helper also sets the entire document's font size to 15 before returning the
                // text.
                rtb.SetValue(System.Windows.Automation.AutomationProperties.HelpTextProperty, ConvertRichTextBoxContentsToString(rtb));
                TxtPrivacyPolicy.Text = CommonUtil.GetActualText("OPTION_PRIVACY_POLICY_LABEL").ToUpper();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed. A failure before the heading line leaves
                // TxtPrivacyPolicy unset.
                HandleException.ExceptionLogging(Config.LogFile, "PrivacyPolicy :: Window_Loaded() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private string ConvertRichTextBoxContentsToString(RichTextBox rtb)
        {
            TextRange textRange = new TextRange(
                rtb.Document.ContentStart,
                rtb.Document.ContentEnd
            );
            string fontSize = "15";
            textRange.ApplyPropertyValue(TextElement.FontSizeProperty, double.Parse(fontSize));
            return textRange.Text;
        }

        /// <summary>
        /// Event handler for hyperlink left click event in privacy policy.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            Hyperlink hyperLink = (Hyperlink)sender;
            if (hyperLink.NavigateUri.ToString().Contains("http://") || hyperLink.NavigateUri.ToString().Contains("https://"))
            {
                CommonUtil.StartWithShell(hyperLink.NavigateUri.ToString());
            }
        }

        private void OnBackClick()
        {
            // Visibility is cleared first. When the my-resources back button is visible, the
            // method returns without moving focus or raising the event.
            ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = false;
            if (ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility)
            {
                return;
            }

            // The handler is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot cause a null invocation.
            EventHandler handler = HidePrivacyPolicy;
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            this.OnBackClick();
        }

        private void rtb_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Translations are measured relative to this control, and marking the event handled
            // stops it routing further.
            e.ManipulationContainer = this;
            e.Handled = true;
        }

        private void rtb_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Clamps the final offset to 0..(ExtentHeight − ViewportHeight). For example, with
            // extent 1000 and viewport 400, 700 becomes 600 and −30 becomes 0.
            dVerticalOffSet = dHeight;
            if (dVerticalOffSet < 0)
            {
                dVerticalOffSet = 0;
            }
            else if (dVerticalOffSet > (rtb.ExtentHeight - rtb.ViewportHeight))
            {
                dVerticalOffSet = rtb.ExtentHeight - rtb.ViewportHeight;
            }
        }

        private void rtb_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            try
            {
                // Dragging up gives a negative Y translation, so the offset grows; for example,
                // start 100 with translation −50 scrolls to 150.
                dHeight = dVerticalOffSet - e.CumulativeManipulation.Translation.Y;
                rtb.ScrollToVerticalOffset(dHeight);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UcPrivacyPolicy.xaml.cs :: rtb_ManipulationDelta() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void BtnBack_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                this.OnBackClick();
                // After going back, focus moves rightward away from the button.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right)); // Removes focus
            }
        }

        /// <summary>
        /// Event handler for showing and hiding of control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Queued at ContextIdle so it runs after higher-priority dispatcher work such as
                // layout, once the button is shown.
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Action)(() =>
                {
                    BtnBack.Focus();
                }));
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading moves focus rightward out of the control.
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
        }
    }
}
