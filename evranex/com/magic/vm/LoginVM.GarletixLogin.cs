/*
 * Handles the REST reply to a Garletix login by reading its numeric Code and putting the login
 * view into the matching state. Code 1 either shows the emailed-password notice or, when the reply
 * has a redirectUrl, hides the screen and opens that URL in the internal browser. Code 2 flags an
 * unknown user, while codes 3 and 4 treat the login as refused and show the screen again. The
 * Garletixusererror and GarletixLoginRefused events tell listeners about the error and refusal
 * cases.
 */
using System;
using System.Net.Mail;
using System.Net.Sockets;
using System.Windows;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.vm.externalComponents;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using Ionic.Zip;
using FocusVMLib;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject,IFocusMover
    {
        private void OnGarletixLoginReceived(Object sender, RestServiceResponseEventArgs e)
        {
            dynamic garletixResponse = e.Response;

            // A code other than 1 to 4 matches no case, so the view is left unchanged.
            switch ((long)garletixResponse.Code.Value)
            {
                case 1:
                    // A reply without redirectUrl counts as a forgot-password request, so the
                    // success message replaces any earlier error.
                    if (garletixResponse.redirectUrl == null)
                    {
                        ForgotPasswordSuccessMsg = CommonUtil.GetActualText("ALERT_LOGIN_EMAIL_SENT_FOR_PASSWORD_MSG");
                        ForgotPasswordErrorMsg = string.Empty;
                        RaiseMoveFocus("UserName");
                        ForgotPasswordErrorVisibility = false;
                        ForgotPasswordSuccessVisibility = true;
                    }
                    else
                    {
                        processingGarletixSSO = true;
                        UserErrorGarletixVisibililty = false;
                        
                        string decriptedUrl = garletixResponse.redirectUrl.Value;

                        ScreenVisibility = Visibility.Hidden;
                        if (ComponentVisibilityManager.Instance.UserInfoVisibility)
                            ComponentVisibilityManager.Instance.UserInfoVisibility = false;

                        // If the network is down, only the alert is shown: the screen stays hidden
                        // and processingGarletixSSO stays set.
                        if (!Network.IsAvailable)
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                        else
                        {

                            InternalBrowserManager.Instance.NavigateToURL(decriptedUrl);
                            DespatchCleverLogInButtonClickEvent(OnCleverLogInButtonClick);
                        }
                    }
                    break;
                case 2:
                    ForgotPasswordErrorMsg = CommonUtil.GetActualText("ALERT_LOGIN_INCORRECT_USER_ERROR_MSG");
                    UserErrorGarletixVisibililty = true;
                    // Raising an event with no subscribers would throw, so it is checked for null
                    // first.
                    if (Garletixusererror != null)
                        Garletixusererror(this, new EventArgs());
                    UserName = GarletixUserName;
                    RaiseMoveFocus("UserName");
                    break;
                case 3:
                case 4:
                    // Codes 3 and 4 share this branch and give the same view state.
                    ComponentVisibilityManager.Instance.CampionLogInVisibility = false;
                    GarletixErrorvsibility = true;
                    if (GarletixLoginRefused != null)
                        GarletixLoginRefused(this, new EventArgs());
                    ScreenVisibility = Visibility.Visible;
                    ReLogInVisibility = false;
                    // Copy the name before clearing GarletixUserName, or the field would be left
                    // empty.
                    Instance.UserName = Instance.GarletixUserName;
                    Instance.GarletixUserName = "";
                    RaiseMoveFocus("Password");
                    break;
            }
        }
    }
}
