/*
 * Backs the WPF login screen as a single shared view model. It holds the bindable credential
 * fields, error flags and forgot-password state, and exposes one lazily built command per sign-in
 * method; every command is enabled only while AllowLogin is true. The private constructor wires
 * this object to ServiceManager and ReaderUpdater events, so server responses come back through
 * those handlers rather than as return values. A normal login runs OnSubmit: it validates the
 * fields, checks the network, disables further logins, and then requests tenant domain config
 * (when no server URL is known) or tenant module config. The GG4L and Plural paths instead set
 * their Processing flags, hide the screen and open a URL in the in-app browser.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using FocusVMLib;
using evranex.com.magic.commands;
using evranex.com.magic.events;
using evranex.com.magic.vm.externalComponents;
using evranex.com.magic.vo;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.utils;
namespace evranex.com.magic.vm
{
    public partial class LoginVM : MvvmFoundation.Wpf.ObservableObject, IFocusMover
    {
        #region Fields

        /// <summary>
        /// Each command field starts null and is built the first time its matching property getter
        /// is read; later reads return the same command object.
        /// </summary>
        private ICommand _cmdRegisterUser;
        private ICommand _cmdSubmitForgotPassword;
        /// <summary>
        /// The one shared instance, assigned only by the Instance getter; the constructor refuses
        /// to run once it is set.
        /// </summary>
        private static LoginVM _objInstance;
        private ICommand _cmdLogin;
        private ICommand _cmdSkipLogin;
        private ICommand _cmdCleverLogin;
        private ICommand _cmdClassLinkLogIn;
        private ICommand _cmdGarletixLogin;
        private ICommand _cmdCompanyLogin;
        private ICommand _cmdGoogleClassroomLogin;
        private ICommand _cmdGG4LLogin;
        private ICommand _cmdPluralLogin;
        private ICommand _cmdSAMLLogin;
        private ICommand _cmdLTILogin;
        private ICommand _cmdSalesForceSSOLogin;
        private ICommand _cmdTCMCleverLogIn;
        /// <summary>
        /// Assigned once in the constructor from ServiceManager.Instance and used for every
        /// outgoing request and event subscription here.
        /// </summary>
        private readonly ServiceManager _objServiceManager;
        private Visibility _objFormVisibility;
        private Visibility _objScreenVisibility;
        private bool _objGarletixErrorvsibility;
        private bool _bUserErrorVisibililty;
        private bool _bUserErrorCompany;
        private bool _bUserErrorGarletixVisibililty;
        private bool _bPasswordErrorVisibility;
        private bool _bLogInErrorVisibililty;
        /// <summary>
        /// Shared backing field for both LogInErrorMsg and LogingInText. Setting either property
        /// changes what the other returns, but only the property that was set raises a change
        /// notification.
        /// </summary>
        private string _strLogInErrorMsg;
        private string _strErrorCode;
        /// <summary>
        /// Read directly by the canExecute lambda of every command, so this one flag enables or
        /// disables all login buttons together.
        /// </summary>
        private bool _bAllowLogin;
        private bool _bSessionExpired;
        private bool _bForgotPasswordVisibility;
        private bool _bForgotPasswordErrorVisibility;
        private string _strForgotPasswordErrorMsg;
        private bool _bForgotPasswordSuccessVisibility;
        private string _strForgotPasswordSuccessMsg;
        private string _strUserNameEmailId;
        private string _strGarletixUserName;
        private string _strCompanyName;
        private bool _bReLogInVisibility;
        /// <summary>
        /// Set to true just before the tenant domain config request is sent in
        /// GetTenantDomainConfigInfo.
        /// </summary>
        private bool displayDomainConfigError;
        private string _module = string.Empty;

        #endregion Fields

        #region Managers

        /// <summary>
        /// Constructs the LoginVM class
        /// </summary>
        private LoginVM()
        {
            // Instance assigns _objInstance only after this constructor returns, so the first
            // construction passes this check; any later construction throws.
            if (_objInstance != null)
            {
                throw new InvalidOperationException("LoginVM can only be instantiated once");
           }

            // Created first because the UserName and Password properties read and write through
            // UserInfo and would fail on a null object.
            UserInfo = new User();
            // Starts the screen with every login command enabled; going through the property also
            // raises the AllowLogin change notification.
            AllowLogin = true;
            _objServiceManager = ServiceManager.Instance;
            // These subscriptions attach to long-lived singletons, so this object's handlers
            // receive ServiceManager responses from any caller for as long as the subscriptions
            // remain.
            _objServiceManager.OnGetTokenResponseReceived += OnGetTokenResponseReceived;
            // This is the one subscription removed later: OnReaderUpdateProcessComplete detaches
            // itself on its first run, so it handles a single reader update.
            ReaderUpdater.Instance.ReadersUpdated += OnReaderUpdateProcessComplete;
            _objServiceManager.LogOut += OnSyncErrorLogOut;
            _objServiceManager.HideLogInScreenEvent += ObjServiceManager_HideLogInScreenEvent;
            _objServiceManager.ForgetPasswordResponseReceived += OnForgetPasswordResponseReceived;
            _objServiceManager.OnValidateTokenResponseReceived += OnValidateTokenResponseReceived;
            _objServiceManager.OnExternalLinkResponseReceived += OnExternalLinkResponseReceived;
            _objServiceManager.OnTenantDomainConfigInfoReceived += OnTenantDomainConfigInfoReceived;
            _objServiceManager.OnTenantModuleConfigInfoReceived += OnTenantModuleConfigInfoReceived;
            _objServiceManager.GetGarletixCheckResponseReceived += OnGarletixLoginReceived;
            _objServiceManager.GetCompanyResponseReceived += OnCompanyDetailsReceived;
            _objServiceManager.OnGetJWTTokenResponseReceived += OnGetJWTTokenResponseReceived;
            _objServiceManager.OnValidateJWTTokenResponseReceived += OnValidateJWTTokenResponseReceived;
            _objServiceManager.OnAutoAssignDataInfoReceived += OnAutoAssignDataInfoReceived;
        }
        #endregion Managers

        #region Properties

        /// <summary>
        /// returns LoginVM class Instance
        /// </summary>
        public static LoginVM Instance
        {
            get
            {
                // Lazy creation: the first read builds the object, and later reads return the same
                // instance.
                if (_objInstance == null)
                {
                    _objInstance = new LoginVM();
                }

                return _objInstance;
            }
        }

        public string CleverAccessCode { get; private set; }

        public string ClassLinkAccessCode { get; private set; }

        public string GarletixAccessCode { get; private set; }

        public string GoogleClassroomAccessCode {get; private set; }
        public string SAMLAccessCode { get; private set; }
        public string SAMLUserName { get; private set; }
        public string LTIAccessCode { get; private set; }

        public string LTIUserName { get; private set; }
        public string TallyAccessCode { get; private set; }

        public bool ReLogInVisibility
        {
            get { return _bReLogInVisibility; }
            set 
            {
                _bReLogInVisibility = value;
                RaisePropertyChanged("ReLogInVisibility");
            }
         }

        /// <summary>
        /// Each of these error flags follows the same pattern: store the value, then raise a change
        /// notification under the property's own name so bound views refresh.
        /// </summary>
        public bool UserErrorVisibililty
        {
            get { return _bUserErrorVisibililty; }
            set
            {
                _bUserErrorVisibililty = value;
                RaisePropertyChanged("UserErrorVisibililty");
            }
        }
        public bool UserErrorCompany
        {
            get { return _bUserErrorCompany; }
            set
            {
                _bUserErrorCompany = value;
                RaisePropertyChanged("UserErrorCompany");
            }
        }

        public bool UserErrorGarletixVisibililty
        {
            get { return _bUserErrorGarletixVisibililty; }
            set
            {
                _bUserErrorGarletixVisibililty = value;
                RaisePropertyChanged("UserErrorGarletixVisibililty");
            }
        }


        public bool PasswordErrorVisibililty
        {
            get { return _bPasswordErrorVisibility; }
            set
            {
                _bPasswordErrorVisibility = value;
                RaisePropertyChanged("PasswordErrorVisibililty");
            }
        }

        public bool LogInErrorVisibililty
        {
            get { return _bLogInErrorVisibililty; }
            set
            {
                _bLogInErrorVisibililty = value;
                RaisePropertyChanged("LogInErrorVisibililty");
            }
        }

        public string LogInErrorMsg
        {
            get { return _strLogInErrorMsg; }
            set
            {
                _strLogInErrorMsg = value;
                RaisePropertyChanged("LogInErrorMsg");
            }
        }

        public ICommand Submit
        {
            get
            {
                if (_cmdLogin == null)
                {
                    // The second lambda is the canExecute check. It reads the field rather than
                    // the property, so it reflects the value at the moment the command is queried.
                    _cmdLogin = new DelegateCommand(OnSubmit, () => { return _bAllowLogin; });
                }
                return _cmdLogin;
            }
        }

        public ICommand SkipLogin
        {
            get
            {
                if (_cmdSkipLogin == null)
                {
                    _cmdSkipLogin = new DelegateCommand(SkipLoginProcess, () => { return _bAllowLogin; });
                }
                return _cmdSkipLogin;
            }
        }

        public ICommand CleverLogin
        {
            get
            {
                if (_cmdCleverLogin == null)
                {
                    _cmdCleverLogin = new DelegateCommand(OnCleverLogin, () => { return _bAllowLogin; });
                }
                return _cmdCleverLogin;
            }
        }

        public ICommand ClassLinkLogIn
        {
            get
            {
                if (_cmdClassLinkLogIn == null)
                {
                    _cmdClassLinkLogIn = new DelegateCommand(OnClassLinkLogIn, () => { return _bAllowLogin; });
                }
                return _cmdClassLinkLogIn;
            }
        }

        public ICommand GarletixLogin
        {
            get
            {
                if (_cmdGarletixLogin == null)
                {
                    // The Garletix command is wired to OnCampionLogin.
                    _cmdGarletixLogin = new DelegateCommand(OnCampionLogin, () => { return _bAllowLogin; });
                }
                return _cmdGarletixLogin;
            }
        }
        public ICommand CompanyLogin
        {
            get
            {
                if (_cmdCompanyLogin == null)
                {
                    _cmdCompanyLogin = new DelegateCommand(OnCompanyLogin, () => { return _bAllowLogin; });
                }
                return _cmdCompanyLogin;
            }
        }

        public ICommand GoogleClassroomLogin
        {
            get
            {
                if (_cmdGoogleClassroomLogin == null)
                {
                    _cmdGoogleClassroomLogin = new DelegateCommand(OnGoogleLogin, () => { return _bAllowLogin; });
                }
                return _cmdGoogleClassroomLogin;
            }
        }

        public ICommand GG4LLogin
        {
            get
            {
                if (_cmdGG4LLogin == null)
                {
                    _cmdGG4LLogin = new DelegateCommand(OnGG4LLogin, () => { return _bAllowLogin; });
                }
                return _cmdGG4LLogin;
            }
        }

        /// <summary>
        /// GG4L sign-in through the in-app browser. When offline, it restores AllowLogin, moves
        /// focus to the user name, shows the offline text inline and as a message box, and returns
        /// without navigating.
        /// </summary>
        void OnGG4LLogin()
        {
            if (!Network.IsAvailable)
            {
                AllowLogin = true;
                RaiseMoveFocus("UserName");
                UserErrorVisibililty = false;
                PasswordErrorVisibililty = false;
                LogInErrorVisibililty = true;
                LogInErrorMsg = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                return;
            }

            // The Processing flags record which sign-in path is active, so the normal flag is
            // cleared before the GG4L one is set.
            ProcessingNormalLogIn = false;
            ProcessingGG4LLogIn = true;
            // Hides the login screen so the in-app browser, opened on the next line with
            // Config.GG4LLogInURL, is what the user sees.
            ScreenVisibility = Visibility.Hidden;
            evranex.com.magic.vm.externalComponents.InternalBrowserManager.Instance.NavigateToURL(evranex.com.magic.config.Config.GG4LLogInURL);
            // Hands the OnCleverLogInButtonClick event to DespatchCleverLogInButtonClickEvent, the
            // same call the Plural path makes.
            DespatchCleverLogInButtonClickEvent(OnCleverLogInButtonClick);
        }


        public ICommand PluralLogin
        {
            get
            {
                if (_cmdPluralLogin == null)
                {
                    _cmdPluralLogin = new DelegateCommand(OnPluralLogin, () => { return _bAllowLogin; });
                }
                return _cmdPluralLogin;
            }
        }
        /// <summary>
        /// Plural sign-in mirrors OnGG4LLogin: the same offline handling, then it clears the
        /// normal-login flag, sets ProcessingPluralLogIn, hides the screen and navigates.
        /// </summary>
        void OnPluralLogin()
        {
            if (!Network.IsAvailable)
            {
                AllowLogin = true;
                RaiseMoveFocus("UserName");
                UserErrorVisibililty = false;
                PasswordErrorVisibililty = false;
                LogInErrorVisibililty = true;
                LogInErrorMsg = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                return;
            }

            ProcessingNormalLogIn = false;
            ProcessingPluralLogIn = true;
            ScreenVisibility = Visibility.Hidden;
            // The local keeps its Clever-style name but holds Config.PulralPublishingURL.
            string strCleverLogInURL = Config.PulralPublishingURL;
            evranex.com.magic.vm.externalComponents.InternalBrowserManager.Instance.NavigateToURL(strCleverLogInURL);
            DespatchCleverLogInButtonClickEvent(OnCleverLogInButtonClick);
        }

        public ICommand SAMLSSOLogin
        {
            get
            {
                if (_cmdSAMLLogin == null)
                {
                    _cmdSAMLLogin = new DelegateCommand(OnSAMLLogin, () => { return _bAllowLogin; });
                }
                return _cmdSAMLLogin;
            }
        }

        public ICommand LTILogin
        {
            get
            {
                if (_cmdLTILogin == null)
                {
                    _cmdLTILogin = new DelegateCommand(OnLTILogin, () => { return _bAllowLogin; });
                }
                return _cmdLTILogin;
            }
        }

        public ICommand TCMCleverLogIn
        {
            get
            {
                if (_cmdTCMCleverLogIn == null)
                {
                    _cmdTCMCleverLogIn = new DelegateCommand(OnTCMCleverLogIn, () => { return _bAllowLogin; });
                }
                return _cmdTCMCleverLogIn;
            }
        }

        public ICommand SalesForceSSOLogin
        {
            get
            {
                if (_cmdSalesForceSSOLogin == null)
                {
                    _cmdSalesForceSSOLogin = new DelegateCommand(OnSalesForceSSOLogin, () => { return _bAllowLogin; });
                }
                return _cmdSalesForceSSOLogin;
            }
        }

        public User UserInfo { get; private set; }

        public string UserNameEmailId
        {
            get { return _strUserNameEmailId; }
            set
            {
                // Surrounding spaces are stripped before storing. Because Trim is called on value,
                // assigning null throws a NullReferenceException here instead of storing null; the
                // same holds for GarletixUserName and CompanyName.
                _strUserNameEmailId = value.Trim();
                RaisePropertyChanged("UserNameEmailId");
            }
        }
        public string GarletixUserName
        {
            get { return _strGarletixUserName; }
            set
            {
                _strGarletixUserName = value.Trim();
                RaisePropertyChanged("GarletixUserName");
            }
        }
        public string CompanyName
        {
            get { return _strCompanyName; }
            set
            {
                _strCompanyName = value.Trim();
                RaisePropertyChanged("CompanyName");
            }
        }


        public string UserName
        {
            get { return UserInfo.LoginID; }
            set
            {
                // The user name is stored in UserInfo.LoginID rather than in a field of this
                // class, so UserInfo and this property always agree.
                UserInfo.LoginID = value.Trim();
                RaisePropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Stores the incoming value in UserInfo.Password after removing one leading '*'. For
        /// example, "*abc" becomes "abc", "**x" becomes "*x", "*" becomes empty, and "abc" is kept
        /// as it is.
        /// </summary>
        public string Password
        {
            get { return UserInfo.Password; }
            set
            {
                // Cleared first so that an empty incoming value leaves the stored password empty.
                UserInfo.Password = string.Empty;
                if (value != string.Empty)
                {
             
                    if(value.ElementAt(0) == '*')
                    {
                        UserInfo.Password = value.Substring(1);
                    }
                    else
                    {
                        UserInfo.Password = value;
                    }
                }

                // A change notification is raised only when the value is empty, so setting a
                // non-empty password does not notify bound views.
                if (value == string.Empty)
                {
                    RaisePropertyChanged("Password");
                }
            }
        }

        public string Token { get; private set; }

        /// <summary>
        /// The only token property here with a public setter; Token, KeaAccessToken and
        /// RefreshToken can be set only from inside this class.
        /// </summary>
        public string JWTToken { get; set; }

        public string KeaAccessToken { get; private set; }
        public string RefreshToken { get; private set; }

        /// <summary>
        /// Gets/Sets property for screen visibility
        /// </summary>
        public Visibility ScreenVisibility
        {
            get { return _objScreenVisibility; }
            set
            {
                _objScreenVisibility = value;
                RaisePropertyChanged("ScreenVisibility");
            }
        }
        public bool GarletixErrorvsibility
        {
            get { return _objGarletixErrorvsibility; }
            set
            {
                _objGarletixErrorvsibility = value;
                RaisePropertyChanged("GarletixErrorvsibility");
            }
        }

        /// <summary>
        /// Gets/Sets property for form visibility
        /// </summary>
        public Visibility FormVisibility
        {
            get { return _objFormVisibility; }
            set
            {
                _objFormVisibility = value;
                RaisePropertyChanged("FormVisibility");
            }
        }


        /// <summary>
        /// Allows login again if not currently processing a login request
        /// </summary>
        public bool AllowLogin
        {
            // Clearing this disables every command at once, through the canExecute lambdas that
            // read _bAllowLogin.
            get { return _bAllowLogin; }
            set 
            {
                _bAllowLogin = value;
                RaisePropertyChanged("AllowLogin");
            }
        }

        /// <summary>
        /// Shares _strLogInErrorMsg with LogInErrorMsg, so setting the in-progress text overwrites
        /// the stored error message and the reverse.
        /// </summary>
        public string LogingInText
        {
            get { return _strLogInErrorMsg; }
            set
            {
                _strLogInErrorMsg = value;
                RaisePropertyChanged("LogingInText");
            }
        }
        public bool ForgotPasswordVisibility
        {
            get { return _bForgotPasswordVisibility; }
            set
            {
                _bForgotPasswordVisibility = value;
                RaisePropertyChanged("ForgotPasswordVisibility");
            }
        }

        public bool ForgotPasswordErrorVisibility
        {
            get { return _bForgotPasswordErrorVisibility; }
            set
            {
                _bForgotPasswordErrorVisibility = value;
                RaisePropertyChanged("ForgotPasswordErrorVisibility");
            }
        }

        public string ForgotPasswordErrorMsg
        {
            get { return _strForgotPasswordErrorMsg; }
            set
            {
                _strForgotPasswordErrorMsg = value;
                RaisePropertyChanged("ForgotPasswordErrorMsg");
            }
        }

        public bool ForgotPasswordSuccessVisibility
        {
            get { return _bForgotPasswordSuccessVisibility; }
            set
            {
                _bForgotPasswordSuccessVisibility = value;
                RaisePropertyChanged("ForgotPasswordSuccessVisibility");
            }
        }

        public string ForgotPasswordSuccessMsg
        {
            get { return _strForgotPasswordSuccessMsg; }
            set
            {
                _strForgotPasswordSuccessMsg = value;
                RaisePropertyChanged("ForgotPasswordSuccessMsg");
            }
        }
       
        public string UserTypeInJSON { get; set; }

        /// <summary>
        /// These visibility flags and the Processing flags below are plain auto-properties:
        /// changing them raises no change notification.
        /// </summary>
        public bool AssessmentVisibility{ get; set; }

        public bool AssignmentVisibility { get; set; }

        public bool NotificationVisibility { get; set; }

        public bool AdminVisibility { get; set; }

        /// <summary>
        /// ScreenType based on the login type eg Clever, NormalLogin etc.
        /// </summary>
        public string ScreenType { get; set; }

        public bool ProcessingGG4LLogIn { get; set; }

        /// <summary>
        /// Checks if normal login was used.
        /// </summary>
        public bool ProcessingNormalLogIn { get; set; }

        /// <summary>
        /// Set by OnPluralLogin; like the other Processing flags, other code reads it to tell which
        /// sign-in path is running.
        /// </summary>
        public bool ProcessingPluralLogIn { get; set; }

        /// <summary>
        /// Checks if clever login was used.
        /// </summary>
        public bool ProcessingCleverLogIn { get; set; }

        /// <summary>
        /// Checks if class link login was used.
        /// </summary>
        public bool ProcessingClassLinkLogIn { get; set; }

        /// <summary>
        /// Checks if class Google Classroom login was used.
        /// </summary>
        public bool ProcessingGoogleLogIn { get; set; }

        /// <summary>
        /// Checks if class SAML SSO login was used.
        /// </summary>
        public bool ProcessingSAMLLogIn { get; set; }

        /// <summary>
        /// Checks if LTI login was used.
        /// </summary>
        public bool ProcessingLTILogIn { get; set; }
        /// <summary>
        /// Checks if Garletix SSO login was used.
        /// </summary>
        public bool processingGarletixSSO { get; set; }
        /// <summary>
        /// Checks if SalesForce SSO login was used.
        /// </summary>
        public bool ProcessingSalesForceSSOLogIn { get; set; }



        public bool ProcessingTallySSOLogIn { get; set; }
        public bool ShelfViewLoaded { get; set; }

        #endregion Properties

        #region Events

        /// <summary>
        /// static event to Exit Application
        /// </summary>
        public static event EventHandler ExitApplicationEvent;

        /// <summary>
        /// event for move focus
        /// </summary>
        public event EventHandler<MoveFocusEventArgs> MoveFocus;

        public event EventHandler LoginSuccess;
        public event EventHandler OnLogout;
        public event EventHandler OnCleverLogInButtonClick;
        public event EventHandler OnTokenValidated;
        public event EventHandler AutoAssignRedirection;

        public static event EventHandler Focusmanagaerlogin;

        public static event EventHandler CompanyRedirection;
        public static event EventHandler Errfocus;
        public static event EventHandler ForgotErrfocus;
        public static event EventHandler Animationfocus;
        public static event EventHandler GarletixLoginRefused;
        public static event EventHandler InvalidCompanyName;
        public static event EventHandler GarletixLoginCleared;
        public static event EventHandler Garletixusererror;



        #endregion Events

        #region Methods

        /// <summary>
        /// Requests to exit the application
        /// </summary>
        private void ExitApplication()
        {
            // The static event is raised with a null sender, and only when at least one handler is
            // attached.
            if (ExitApplicationEvent != null)
            {
                ExitApplicationEvent(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the service manager raises LogOut. A non-empty message is shown as the
        /// inline login error before logging out; an empty message skips that step.
        /// </summary>
        private void OnSyncErrorLogOut(object sender, LogOutEventArgs e)
        {
            if(!string.IsNullOrEmpty(e.Message))
            {
                LogInErrorMsg = e.Message;
                LogInErrorVisibililty = true;
            }
            
            // Runs whether or not a message was supplied.
            Logout(false);
        }
        
        /// <summary>
        /// This Method is used to Display the Popup  when the User is Login for the 1st Time.  
        /// </summary>
        private void DisplayThumbnailFetchedMsg()
        {
                // This method checks the same condition as its caller, so calling it directly is
                // gated too: the popup appears only while the explore view is not visible.
                if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    MainViewModel.Instance.PopupManager.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                    MainViewModel.Instance.PopupManager.DisplayMessagePopup = true;
                    PopupViewModel.Instance.ShowAnimation = true;

                    // Raised after the popup is made visible, so listeners can move focus to it.
                    if (Focusmanagaerlogin != null)
                    {
                        Focusmanagaerlogin(null, System.EventArgs.Empty);
                    }

                          // Runs on a background task. Instance.Token is read when the task runs,
                          // not when it is queued. When GDPR is disabled the task starts but does
                          // nothing.
                          Task.Factory.StartNew(() =>
                                                    {
                                                        if (Config.GdprEnabled)
                                                        {
                                                             _objServiceManager.GetUserPrivacy(Instance.Token);
                                                         }
                                                        
                                                });                     
                    
                }
            

        }

        /// <summary>
        /// Invokes when the Token is got into application
        /// </summary>
        private void ObjServiceManager_HideLogInScreenEvent(object sender, EventArgs e)
        {
            // Always hides the login screen. The first-login popup then depends on whether the
            // explore view is visible.
            ScreenVisibility = Visibility.Hidden;

            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                //Below code is used to Display the Popup  when the User is Login for the 1st Time.
                DisplayThumbnailFetchedMsg();
            }
        }

        private void OnReaderUpdateProcessComplete(object sender, EventArgs e)
        {
            // Detaches itself first, so a later ReadersUpdated event does not re-run this handler.
            ReaderUpdater.Instance.ReadersUpdated -= OnReaderUpdateProcessComplete;

            // Focus goes to the Garletix user name field when that login form is visible, otherwise
            // to the normal user name field.
            if (ComponentVisibilityManager.Instance.ShowLoginScreen)
            {
                AllowLogin = true;
                if(ComponentVisibilityManager.Instance.CampionLogInVisibility==true)
                 {                  
                    RaiseMoveFocus("GarletixUserName");                   
                 }
                else
                {
                    RaiseMoveFocus("UserName");
                }
            }
            // Called whether or not the login screen is shown; OpenAssessment checks its own
            // conditions.
            OpenAssessment();
        }

        public void OpenAssessment()
        {
            // Every condition must hold: network up, default assessment tab and Assessment V2 both
            // enabled, a non-empty Token, the assessment button visible, at least one unread
            // assessment, no assessment viewer open, and no GDPR popup showing. For example, with
            // UnreadAssessments at 0 nothing happens.
            if ((Network.IsAvailable) && Config.DefaultAssessmentTabEnabled && !string.IsNullOrEmpty(Token) && ComponentVisibilityManager.Instance.AssessmentButtonVisibility && Config.AssessmentV2Enable && AssessmentManager.Instance.UnreadAssessments > 0 && !AssessmentManager.Instance.AssessmentViewerVisible && !(Config.GdprPopupVisible))
            {
                MainViewModel.Instance.HeaderTitle = CommonUtil.GetActualText("TAB_BAR_ASSESSMENT_OPTION_TEXT");
                // Hiding the assessment button also makes a repeat call to OpenAssessment do
                // nothing, because the first condition above requires that button to be visible.
                ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                ComponentVisibilityManager.Instance.SyncVisibility = false;
                ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
                ComponentVisibilityManager.Instance.NotificationVisibility = false;
                AssessmentManager.Instance.OpenAssessment();
            }
        }
        /// <summary>
        /// Initiates login request
        /// </summary>
        private void OnSubmit()
        {
            // Clears any error from an earlier attempt before the fields are checked.
            LogInErrorVisibililty = false;
            LogInErrorMsg = string.Empty;

            // UserName and Password read through UserInfo. With both empty, both error flags are
            // set and focus goes to the user name; the next branches handle a single empty field.
            if ((String.IsNullOrEmpty(UserName)) && (String.IsNullOrEmpty(Password)))
            {
                UserErrorVisibililty = true;
                PasswordErrorVisibililty = true;
                RaiseMoveFocus("UserName");
               
            }
            else if (String.IsNullOrEmpty(UserName))
            {


                UserErrorVisibililty = true;
                PasswordErrorVisibililty = false;
                RaiseMoveFocus("UserName");

            }
            else if (String.IsNullOrEmpty(Password))
            {


                UserErrorVisibililty = false;
                PasswordErrorVisibililty = true;
                // Only the password is missing, so focus goes to the password field.
                RaiseMoveFocus("Password");
            }
            else
            {

                UserErrorVisibililty = false;
                PasswordErrorVisibililty = false;
                // Raised once both fields pass, before the network check, so listeners get it even
                // when the attempt then stops for lack of a connection.
                if (Animationfocus != null)
                {
                    Animationfocus(null, System.EventArgs.Empty);
                }

                // When offline, this shows the inline error and returns. AllowLogin is left
                // unchanged, so the commands stay enabled for a retry.
                if (!Network.IsAvailable)
                {
                    LogInErrorVisibililty = true;
                    
                    
                    LogInErrorMsg = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                    
                    return;
                }
           

                // Disables every login command while the request is in flight.
                // OnReaderUpdateProcessComplete is one place that sets it back to true.
                AllowLogin = false;
                ProcessingNormalLogIn = true;

                // A normal submit clears the SAML and LTI flags so the in-flight login is
                // identified as the normal path only.
                if(ProcessingSAMLLogIn)
                {
                    ProcessingSAMLLogIn = false;
                }

                if(ProcessingLTILogIn)
                {
                    ProcessingLTILogIn = false;
                }

                // With no server URL configured, the flow starts at tenant domain config;
                // otherwise it goes straight to tenant module config.
                if(string.IsNullOrEmpty(Config.ServerURL))
                {
                    GetTenantDomainConfigInfo();
                }
                else
                {
                    GetTenantModuleConfigInfo();
                }
            }
        }
        /// <summary>
        /// Sends Get Tenant Domain Config Info request
        /// </summary>
        private void GetTenantDomainConfigInfo()
        {
            // Set before the request is sent, so the flag is already true when a response can
            // arrive.
            displayDomainConfigError = true;
            _objServiceManager.GetTenantDomainConfigInfo("");
        }
        /// <summary>
        /// Sends Get Tenant Module Config Info request
        /// </summary>
        private void GetTenantModuleConfigInfo()
        {
            // For an old-versioned app, this only sets the popup text to the upgrade message; it
            // does not show the popup, and the module config request below is sent either way.
            if(MainViewModel.Instance.IsOldVersioned)
            {
                PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("APP_UPGRADE_TEXT");
            }
            _objServiceManager.GetTenantModuleConfigInfo();
        }
        #endregion Methods
    }
}
