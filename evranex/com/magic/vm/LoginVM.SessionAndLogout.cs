/*
 * Manages the login session: it restores a saved login from cached JSON, logs out, asks for a new
 * token when a session expires, and hides the login screen after a successful login.
 * ProcessPersistentGetTokenResponse reads the user details cached in CommonUtil and passes them to
 * ProcessGetTokenResponse, then refreshes the hotspot user list. It calls Logout when the cached
 * data is null or its code is 0. Logout runs on the UI dispatcher and resets state held by many
 * singleton view models: visibility flags, access codes, tokens, filters, downloads and persisted
 * files. It then either clears the credential fields or resubmits them for a re-login.
 * ExpireSession requests a token using the first SSO response string that is set, and
 * _bSessionExpired limits it to one request, since this code sets that flag but never clears it.
 */
using evranex.com.magic.commands;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vm.Analytics;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, FocusVMLib.IFocusMover
    {
        private void ProcessPersistentGetTokenResponse()
        {
            try
            {
                // An empty cache leaves the view untouched and does not log out; only a parsed
                // object whose code is 0, or a null parse result, forces Logout(false).
                if (!string.IsNullOrEmpty(CommonUtil._strUserDetails))
                {
                    dynamic loginData = JsonConvert.DeserializeObject(CommonUtil._strUserDetails);
                    if (loginData == null || loginData.code == 0)
                    {
                        Logout(false);
                        return;
                    }

                    // Attached before the cached response is processed, so synchronisation errors
                    // raised while the restored session is applied reach OnSynchronizeError.
                    _objServiceManager.OnSynchronizeError += OnSynchronizeError;
                    ProcessGetTokenResponse(loginData);

                    if (!string.IsNullOrEmpty(CommonUtil._strValidationServiceResponse))
                    {
                        dynamic validatedData = JsonConvert.DeserializeObject(CommonUtil._strValidationServiceResponse);
                        // The validation service response is tried first, and the cached login
                        // data is used only when that update reports false or no validation
                        // response is cached.
                        bool hotspotUpdated = UpdateHotspotVisibleUserList(validatedData);
                        if (!hotspotUpdated)
                        {
                            UpdateHotspotVisibleUserList(loginData);
                        }
                    }
                    else
                    {
                        UpdateHotspotVisibleUserList(loginData);
                    }

                    ProductsViewModel.Instance.SetEventsOnLogin();
                }
            }
            catch (Exception ex)
            {
                // Any failure here, including malformed cached JSON, is only shown to the user and
                // does not log out or clear the cached strings.
                CommonUtil.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread through Dispatcher.Invoke, so callers on background
        /// threads wait until all the reset below is finished. bReLogIn true keeps the typed
        /// credentials and submits them again instead of clearing them.
        /// </summary>
        public void Logout(bool bReLogIn)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
                {
                    SyncVM.Instance.SyncFlag = false;
                }
                // OnLogout is raised before any field is cleared, so its handlers run while the
                // user name, tokens and access codes still hold their logged-in values.
                DispatchEvent(OnLogout);
                SyncVM.Instance.SyncFlag = false;
                Config.HeartbeatCallBackAvailable = false;
                ComponentVisibilityManager.Instance.LibraryVisibility = false;
                ComponentVisibilityManager.Instance.BookInfoVisibility = false;
                ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = false;
                LanConfigurationInfoViewModel.Instance.Visibility = false;
                ComponentVisibilityManager.Instance.NotificationVisibility = false;
                FiltersViewModel.Instance.FilterCloseBtnVisibility = false;
                FiltersViewModel.Instance.FilterViewVisibility = false;
                ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;

                // The Campion login panel is shown again only when the configuration enables it;
                // otherwise its current visibility is left as it is.
                if (Config.CampionLogInVisibility)
                {
                    ComponentVisibilityManager.Instance.CampionLogInVisibility = true;
                }
                Instance.GarletixUserName = string.Empty;
                GarletixErrorvsibility = false;
                GarletixLoginCleared?.Invoke(null, EventArgs.Empty);
                ClearFilters();
                // An open explore view is told its sync completed with false, so it is not left
                // waiting on a sync for a user who has just logged out.
                if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    SyncVM.Instance.OnExploreSyncComplete(false);
                }

                ComponentVisibilityManager.Instance.StudentResourceTabVisibility = false;
                ComponentVisibilityManager.Instance.RedeemTabVisibility = false;
                ComponentVisibilityManager.Instance.JoinClassVisibility = false;
                _strErrorCode = string.Empty;
                CleverAccessCode = string.Empty;
                ClassLinkAccessCode = string.Empty;
                GarletixAccessCode = string.Empty;
                SAMLAccessCode = string.Empty;
                LTIAccessCode = string.Empty;
                // Logged while UserName and Token still hold the session's values, because both
                // are cleared further down.
                LogLoginLogoutEvent(Verbs.Logout, "logout");
                AllowLogin = true;
                // Downloads are cancelled before the products view model is reset, so no running
                // download writes into the state that Reset clears.
                ProductsViewModel.Instance.CancelAllDownloads(false);
                ProductsViewModel.Instance.Reset();
                ComponentViewManager.ShowComponent(Component.LOGIN);
                AccountPanelManager.Instance.ResetValues();
                // The user manager releases its resources before the reference is dropped, and the
                // null check lets Logout run twice without failing.
                if (MainViewModel.Instance.BaseUserManager != null)
                {
                    MainViewModel.Instance.BaseUserManager.DisposeResources();
                    MainViewModel.Instance.BaseUserManager = null;
                }
                // Removes the saved filter selection so the next user does not inherit it.
                if (File.Exists(Config.FilterInfo))
                {
                    File.Delete(Config.FilterInfo);
                }

                ScreenVisibility = Visibility.Visible;

                GC.WaitForPendingFinalizers();
                // The save handler is detached before the persistent login file is deleted, so a
                // later save event no longer reaches Instance_SavePersistentLogInData and cannot
                // write the login file again.
                _objServiceManager.SavePersistentLogInData -= Instance_SavePersistentLogInData;
                DeletePersistentLogInFile();

                SyncVM.Instance.DeleteLastSyncTimeFile();
                PopupViewModel.Instance.DisplayMessagePopup = false;

                // Focus runs before the fields are reset and picks its target from the visibility
                // flags set earlier in this method.
                Focus();

                // With bReLogIn true, this submits the kept credentials, and the lines below then
                // clear the user name, tokens and Garletix values whatever bReLogIn was.
                ResetUserNameAndPasswordField(bReLogIn);
                Instance.GarletixUserName = string.Empty;
                GarletixAccessCode = string.Empty;
                Instance.UserName = string.Empty;
                Token = string.Empty;
                JWTToken = string.Empty;
                UserTypeInJSON = string.Empty;
                MainViewModel.Instance.HeaderTitle = string.Empty;
                processingGarletixSSO = false;
                Config.GdprPopupAccepted = false;
                SortingVM.Instance.SelectedSortType = Config.DefaultSortType;
                _objServiceManager.SortingType = Config.DefaultSortType;

                // Used only in library optimisation mode: the cached product list is emptied,
                // CommonUtil.Offset is set back to 2, and both content grids are hidden.
                if (Config.LibraryOptimizationEnable)
                {
                    _objServiceManager.ClearProductsList();
                    CommonUtil.Offset = 2;
                    ComponentVisibilityManager.Instance.OfflineContentGridVisibility = false;
                    ComponentVisibilityManager.Instance.GetAllContentGridVisibility = false;
                }
                
                ResourceVM.Instance.ResetSelectedResource();
                // UserSelectedFilters can be null, so it is cleared only when it exists.
                if (CommonUtil.UserSelectedFilters != null)
                {
                    CommonUtil.UserSelectedFilters.Clear();
                }
                CommonUtil.SearchText = string.Empty;
            });
        }

        /// <summary>
        /// False clears every credential field, including the SAML and LTI user names, and hides
        /// the re-login panel. True shows the re-login panel and calls OnSubmit with the values
        /// still in the fields.
        /// </summary>
        private void ResetUserNameAndPasswordField(bool bReLogIn)
        {
            if (!bReLogIn)
            {
                UserName = Password = UserTypeInJSON = ScreenType = string.Empty;
                GarletixUserName = string.Empty;
                ReLogInVisibility = false;
                SAMLUserName = string.Empty;
                LTIUserName = string.Empty;
            }
            else
            {
                ReLogInVisibility = true;
                OnSubmit();
            }
        }

        /// <summary>
        /// Focus order: the Garletix field if shown, then the company field, then the user name.
        /// </summary>
        private void Focus()
        {
            // The check is CampionLogInVisibility, but the target is the field named
            // GarletixUserName.
            if (ComponentVisibilityManager.Instance.CampionLogInVisibility)
            {
                RaiseMoveFocus("GarletixUserName");
            }
            else if (ComponentVisibilityManager.Instance.CompanyScreenVisibility)
            {
                RaiseMoveFocus("CompanyName");
            }
            else
            {
                RaiseMoveFocus("UserName");
            }
        }

        /// <summary>
        /// _module is stored even when offline, and the token is sent for validation only when the
        /// network is available.
        /// </summary>
        public void ValidateToken(string strModule)
        {
            _module = strModule;
            if (Network.IsAvailable)
            {
                ServiceManager.Instance.ValidateToken(Token);
            }
        }

        /// <summary>
        /// Builds the request body by joining strings. The domain is only the host of
        /// Config.ServerURL, without scheme, port or path, and the remaining values come from
        /// UserInfo, UserName and Config.Tenant.
        /// </summary>
        public void GetJWTToken()
        {
            if (Network.IsAvailable)
            {
                StringBuilder objSBuilder = new StringBuilder();
                Uri Url = new Uri(Config.ServerURL);
                objSBuilder.Append("{\"domain\":\"" + Url.Host + "\",");
                objSBuilder.Append("\"firstName\" :\"" + UserInfo.FirstName + "\",");
                objSBuilder.Append("\"lastName\" :\"" + UserInfo.LastName + "\",");
                objSBuilder.Append("\"tenantId\" :\"" + UserInfo.TenantID + "\",");
                objSBuilder.Append("\"tenantName\" :\"" + Config.Tenant + "\",");
                objSBuilder.Append("\"userGuid\" :\"" + UserInfo.GUID + "\",");
                objSBuilder.Append("\"userName\" :\"" + UserName + "\",");
                // The session id sent is always "0".
                objSBuilder.Append("\"userSessionId\" :\"" + 0.ToString() + "\",");
                objSBuilder.Append("\"userType\" :\"" + UserInfo.Type.ToString() + "\"}");

                ServiceManager.Instance.GetJWTToken(objSBuilder.ToString());

            }
        }

        /// <summary>
        /// Requests a new token once per expiry while the network is available. The first set
        /// response string wins, in this order: Clever, ClassLink, Google, SAML, LTI, SalesForce,
        /// Garletix, Tally, GG4L, Plural, and finally plain user name and password.
        /// </summary>
        public void ExpireSession()
        {
            if (Network.IsAvailable)
            {
                // The flag is set before the request is made, so repeated expiry notices send at
                // most one token request.
                if (!_bSessionExpired)
                {
                    _bSessionExpired = true;
                    if (!string.IsNullOrEmpty(CommonUtil._strCleverResponseData))
                    {
                        Instance.ProcessingCleverLogIn = true;
                        _objServiceManager.GetToken(UserName, Password, CommonUtil._strCleverResponseData,
                            string.Empty);
                    }
                    else if (!string.IsNullOrEmpty(CommonUtil._strClassLinkResponseData))
                    {
                        Instance.ProcessingClassLinkLogIn = true;
                        _objServiceManager.GetToken(UserName, Password, CommonUtil._strClassLinkResponseData,
                               string.Empty);
                    }
                    else if (!string.IsNullOrEmpty(CommonUtil._strGoogleResponseData))
                    {
                        Instance.ProcessingGoogleLogIn = true;
                        _objServiceManager.GetToken(UserName, Password, CommonUtil._strGoogleResponseData,
                               string.Empty);
                    }
                    else if (!string.IsNullOrEmpty(CommonUtil._strSAMLResponseData))
                    {
                        Instance.ProcessingSAMLLogIn = true;
                        _objServiceManager.GetToken(UserName, Password, CommonUtil._strSAMLResponseData,
                               string.Empty);
                    }
                    else if (!string.IsNullOrEmpty(CommonUtil._strLTIResponseData))
                    {
                        Instance.ProcessingLTILogIn = true;
                        _objServiceManager.GetToken(UserName, Password, CommonUtil._strLTIResponseData,
                               string.Empty);
                    }
                    else if (!string.IsNullOrEmpty(CommonUtil._strSalesForceSSOResponseData))
                    {
                        Instance.ProcessingSalesForceSSOLogIn = true;
                        // SalesForce uses the six-argument overload with the response in the
                        // fourth position; Tally below uses the same shape.
                        _objServiceManager.GetToken(UserName, Password,
                            string.Empty, CommonUtil._strSalesForceSSOResponseData, string.Empty,
                               string.Empty);
                    }
                    else if (!string.IsNullOrEmpty(CommonUtil._strGarletixResponseData))
                    {
                        Instance.processingGarletixSSO = true;
                        // Garletix uses the four-argument overload with the response in the fourth
                        // position.
                        _objServiceManager.GetToken(UserName, Password,
                            string.Empty, CommonUtil._strGarletixResponseData);
                    }
                    else if (!string.IsNullOrEmpty(CommonUtil._strTallySSOResponseData))
                    {
                        Instance.ProcessingTallySSOLogIn = true;
                        _objServiceManager.GetToken(UserName, Password,
                            string.Empty, CommonUtil._strTallySSOResponseData, string.Empty,
                               string.Empty);
                    }
                    else if (!string.IsNullOrEmpty(CommonUtil._strGG4LResponseData))
                    {
                        Instance.ProcessingGG4LLogIn = true;
                        // GG4L passes its response as the user name, the password and the twelfth
                        // argument.
                        _objServiceManager.GetToken(CommonUtil._strGG4LResponseData, CommonUtil._strGG4LResponseData,
                               string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                               string.Empty, string.Empty, string.Empty, string.Empty,
                               CommonUtil._strGG4LResponseData);
                    }
                    else if (!string.IsNullOrEmpty(CommonUtil._strPluralResponseData))
                    {
                        Instance.ProcessingPluralLogIn = true;
                        // Plural passes its response as the user name, the password and the
                        // thirteenth argument.
                        _objServiceManager.GetToken(CommonUtil._strPluralResponseData, CommonUtil._strPluralResponseData,
                               string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                               string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                               CommonUtil._strPluralResponseData);
                    }
                    else
                    {
                        ServiceManager.Instance.GetToken(UserName, Password);
                    }
                }
            }
        }


        /// <summary>
        /// The screen is hidden and LoginSuccess is raised only when no sync is running, but the
        /// re-login panel is hidden in every case.
        /// </summary>
        public void HideLoginScreen()
        {
            if (!SyncVM.Instance.SyncFlag)
            {
                ScreenVisibility = Visibility.Hidden;
                if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    // The thumbnail message is skipped when the explore view is open.
                    DisplayThumbnailFetchedMsg();
                }
                DispatchEvent(LoginSuccess);
            }
            ReLogInVisibility = false;
        }


        public ICommand RegisterUser
        {
            get
            {
                // Created once on first access and reused after that; CanExecute always returns
                // true, so the command is never disabled.
                if (_cmdRegisterUser == null)
                {
                    _cmdRegisterUser = new DelegateCommand(OnRegisterUserClick, () => true);
                }

                return _cmdRegisterUser;
            }
        }

        public ICommand SubmitForgotPassword
        {
            get
            {
                // Created lazily and cached like RegisterUser, with CanExecute always true.
                if (_cmdSubmitForgotPassword == null)
                {
                    _cmdSubmitForgotPassword = new DelegateCommand(OnSubmitForgotPassword, () => true);
                }

                return _cmdSubmitForgotPassword;
            }
        }


        /// <summary>
        /// Marks the login info to be saved before SavePersistenLogInData runs, and turns off
        /// SyncFlag first.
        /// </summary>
        private void UpdatePersistentData()
        {
            SyncVM.Instance.SyncFlag = false;
            CommonUtil._bSavePersistentLogInInfo = true;
            SavePersistenLogInData();
        }
    }
}
