/*
 * Hosts a Chromium browser inside a WPF user control, and lets application-wide events drive it.
 * The browser is built once, on the first Loaded event, and placed in a WindowsFormsHost. The
 * constructor subscribes to singleton and static events before the browser exists, so the handlers
 * that use it can run while it is still null. Those events request navigation, preload CloudFront
 * and PDFTron cookies before launching a URL, apply the URL whitelist and clear cookies on logout.
 * When a frame starts loading, its URL is matched against single sign-on redirect hosts and paths,
 * and the extracted code or username goes to LoginVM. When a document completes, SCORM data is
 * injected into the player page.
 */
using EvdaVo.Wasp3D.Designer;
using CefSharp;
using CefSharp.Enums;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using evranex.com.CefSharpHelper;
using evranex.com.magic.converter;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.magic.vm.externalComponents;
using evranex.com.magic.WindowFormAndBrowser;
using evranex.com.utils;
using evranex.WebBrowser;

namespace evranex.com.magic.view.externalComponents
{
    /// <summary>
    /// Interaction logic for WebBrowserControl.xaml
    /// </summary>
    public partial class WebBrowserControl : UserControl
    {
        #region Field to hold browser instance and common web browser properties

        /// <summary>
        /// Null until UserControl_Loaded creates it; Navigate and OnLogout check for null before
        /// using it.
        /// </summary>
        private DTChromeWebBrowser _objBrowser;
        /// <summary>
        /// Holds the latest navigation request; Navigate sets it just before NavigateToProvidedURL
        /// reads it.
        /// </summary>
        private NavigationInfoEventArgs _objNavInfo;
        /// <summary>
        /// Last address reported by either AddressChanged or FrameLoadStart, whichever fired most
        /// recently.
        /// </summary>
        private string _strURLAddress;

        #endregion

        #region Delegates

        /// <summary>
        /// Static, so it is raised with a null sender when the Campion SSO page returns a username.
        /// </summary>
        public static event EventHandler CampionUserNameReceived;

        #endregion


        /// <summary>
        /// These subscriptions are made in the constructor, before the browser is created in
        /// Loaded, so events may arrive before _objBrowser exists.
        /// </summary>
        public WebBrowserControl()
        {
            InitializeComponent();
            // The browser's host is drawn over all WPF content in its area, so it is shown only while a page is,
            // and its manager has not hidden it (a privacy policy over it, a course opened in a dialog).
            SetBinding(VisibilityProperty, new Binding("BrowserVisibility") { Source = ComponentVisibilityManager.Instance, Converter = new BoolToVisibilityConverter() });
            WFHContainer.SetBinding(VisibilityProperty, new Binding("Visible") { Source = InternalBrowserManager.Instance, Converter = new BoolToVisibilityConverter() });
            //Subscribe to the logout event to delete specific cookies
            LoginVM.Instance.OnLogout += OnLogout;

            MainViewModel.Instance.InternalBrowserManager.NavigateToURLEvent += Navigate;
            ProductsViewModel.SetPDFTronCookiesAndLaunch += SetPDFTronCookies;
            ProductsViewModel.SetScormAndActivityCookiesAndLaunch += SetScormAndActivityCookiesAndLaunch;
            ServiceManager.OnWhiteListURLsReceived += ServiceManager_OnWhiteListURLsReceived;
        }

        /// <summary>
        /// The two cookies are written to the global cookie manager, which is not tied to
        /// _objBrowser, before navigation is requested. The navigation goes through
        /// InternalBrowserManager rather than directly to the browser.
        /// </summary>
        private void SetScormAndActivityCookiesAndLaunch(object sender, EventArgs e)
        {
            ScormAndActivityEventArgs scormAndActivityCookies = e as ScormAndActivityEventArgs;
            Cookie cloudFront_KeyCookie = GetCookieObject("CloudFront-Key", scormAndActivityCookies.CloudFrontKey, scormAndActivityCookies.PrimaryDomainValue);
            Cookie cloudFront_DomainCookie = GetCookieObject("Cloudfront-domain", scormAndActivityCookies.CloudFrontDomain, scormAndActivityCookies.PrimaryDomainValue);
            string scormAndActivityLaunchURL = scormAndActivityCookies.ScormAndActivityLaunchURL;

            Cef.GetGlobalCookieManager().SetCookie(scormAndActivityLaunchURL, cloudFront_KeyCookie);
            Cef.GetGlobalCookieManager().SetCookie(scormAndActivityLaunchURL, cloudFront_DomainCookie);
            InternalBrowserManager.Instance.NavigateToURL(scormAndActivityLaunchURL);
        }

        /// <summary>
        /// Three cookies are set, all scoped to the primary domain. The parameters cookie name
        /// carries the product ID, so ProductID 42 gives "pdftronParams_42". The parent-domain
        /// cookie's value is the domain itself.
        /// </summary>
        private void SetPDFTronCookies(object sender, EventArgs e)
        {
            LaunchPdfTronEventArgs pdfTronCookies = e as LaunchPdfTronEventArgs;
            Cookie cloudFrontCookie = GetCookieObject("CloudFront-Key", pdfTronCookies.CloudFrontValue, pdfTronCookies.PrimaryDomainValue);
            Cookie parentDomainCookie = GetCookieObject("Cloudfront-parent-domain", pdfTronCookies.PrimaryDomainValue, pdfTronCookies.PrimaryDomainValue);
            Cookie pdftronParamsCookie = GetCookieObject("pdftronParams_" + pdfTronCookies.ProductID, pdfTronCookies.PdftronParams, pdfTronCookies.PrimaryDomainValue);
            string pdftronUrl = pdfTronCookies.PdftronUrl;

            Cef.GetGlobalCookieManager().SetCookie(pdftronUrl, cloudFrontCookie);
            Cef.GetGlobalCookieManager().SetCookie(pdftronUrl, parentDomainCookie);
            Cef.GetGlobalCookieManager().SetCookie(pdftronUrl, pdftronParamsCookie);
            InternalBrowserManager.Instance.NavigateToURL(pdftronUrl);
        }

        /// <summary>
        /// Path "/" sends the cookie with every path on the domain. Unspecified SameSite leaves the
        /// policy to Chromium's default.
        /// </summary>
        private Cookie GetCookieObject(string cookieName, string cookieValue, string primaryDomainValue)
        {
            return new Cookie()
            {
                Name = cookieName,
                Value = cookieValue,
                Domain = primaryDomainValue,
                SameSite = CookieSameSite.Unspecified,
                Path = "/"
            };
        }

        #region Browser Management
        /// <summary>
        /// This method is used to set the allowed urls as the proxy bypass list of the browser.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ServiceManager_OnWhiteListURLsReceived(object sender, EventArgs e)
        {
            // Dereferences _objBrowser, so it relies on UserControl_Loaded having already built
            // the browser. The URL list is read from CommonUtil.WhiteListURLVO at the time the
            // event fires.
            _objBrowser.Browser.GetBrowser().GetHost().RequestContext.SetPreference("--proxy-bypass-list", CommonUtil.WhiteListURLVO.urls, out string errorInfo);
        }

        /// <summary>
        /// Event Handler : This method will initialize all required things. 
        /// This will also check whether the user control is in design mode or not before it will initialize anything.
        /// </summary>
        /// <param name="sender">UserControl's sender object</param>
        /// <param name="e">RoutedEventArgs for Loaded event</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded again when the control re-enters the visual tree; this guard
            // keeps the browser to a single instance.
            if (CommonUtil.DesignMode || _objBrowser!=null)
            {
                return;
            }
            try
            {
                WindowsFormsHost objWinforms = new WindowsFormsHost();
                _objBrowser = new DTChromeWebBrowser();
                // Handlers and the JavaScript binding are set on the browser before it is hosted
                // and shown.
                _objBrowser.Browser.JsDialogHandler = new JsDialogHandler();
                _objBrowser.Browser.DisplayHandler = new DisplayHandler();
                _objBrowser.Browser.KeyboardHandler = new KeyboardHandler();
                // With legacy binding, the registered object is bound into pages automatically,
                // without the page calling a bind function. The third Register argument marks it
                // as asynchronous.
                _objBrowser.Browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
                _objBrowser.Browser.JavascriptObjectRepository.Register("magicDeskTopObject", new CallbackObjectForJs (),true, BindingOptions.DefaultBinder);
                // A static reference, so callbacks from JavaScript can reach the browser.
                CallbackObjectForJs.Browser= _objBrowser.Browser;
                _objBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
                AccessKeyManager.Register("x", WFHContainer);
                objWinforms.Child = _objBrowser;
                WFHContainer.Children.Add(objWinforms);
                SetChromiumEventListeners();
            }
            catch (Exception ex)
            {
                // If a step after the assignment of _objBrowser throws, the field stays set, and
                // later Loaded events return early without retrying.
                HandleException.ExceptionLogging(Config.LogFile, "WebBrowserControl ==> UserConrol_Loaded() " + ex.Message, ex.StackTrace, Config.WriteLog);
                Crashes.TrackError(ex);
            }

        }

        /// <summary>
        /// Event Handler: This method is raised when the user will logout and then it will delete specific cookies.
        /// </summary>
        /// <param name="sender">LoginVM's sender object</param>
        /// <param name="e">EventArgs object</param>
        private void OnLogout(object sender, EventArgs e)
        {
            try
            {
                // Skipped before the browser is created; which cookies are removed is decided by
                // CookieHandler.
                if (_objBrowser != null)
                {
                    DeleteSpecificCookies();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "WebBrowserControl.xaml.cs :: OnLogout() "+ ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        /// <summary>
        /// This method adds event listeners to the browser.
        /// </summary>
        private void SetChromiumEventListeners()
        {

            // These are wired after hosting, so every navigation after creation reaches them.
            _objBrowser.AddressChanged += ObjBrowser_AddressChanged;
            _objBrowser.FrameLoadStart += ObjBrowser_FrameLoadStart;
            _objBrowser.DocumentCompleted += ObjBrowser_DocumentCompleted;
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// This method stores the current address of the browser.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ObjBrowser_AddressChanged(object sender, AddressChangedEventArgs e)
        {
            _strURLAddress = e.Address;
        }

        /// <summary>
        /// This method is used when a frame starts loading.
        /// It checks the url for responses of the single sign-on providers.
        /// </summary>
        /// <param name="sender">DTChromeWebBrowser's sender object</param>
        /// <param name="e">FrameLoadStartEventArgs object</param>
        private void ObjBrowser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            // about:blank stops the load and hides the navigation loader. The URL is still run
            // through the SSO checks below.
            _strURLAddress = e.Url;
            Uri uri = new Uri(_strURLAddress);
            if (uri.AbsoluteUri.Equals("about:blank"))
            {
                MainViewModel.Instance.ShowBrowerNavigatingLoader = false;
                _objBrowser.Stop();
            }
            
            //The below code is used to get the code when user is logged in from Clever SSO
            if (("https://" + uri.Host + uri.LocalPath).Equals(Uri.UnescapeDataString(Config.CleverRedirectURI)) && uri.ToString().Contains("state=" + Config.Tenant + Config.DeviceType + "Clever"))
            {
                LoginVM.Instance.OnCleverResponseReceived(uri.ToString().Split('#')[1]);
            }
            // Only URLs on the app's own domain that carry a query are parsed for third-party SSO
            // results. uri.Query keeps its leading "?".
            if (IsHostOf(uri, Config.DomainURL))
            {
                if (!string.IsNullOrEmpty(uri.Query))
                {
                    string strData=Convert.ToString(uri.Query);
                    LoginToThirdParty(strData, uri);
                }
                
            }
            else if (IsHostOf(uri, Config.TCMCleverRedirectURIHost) && uri.LocalPath.ToString().Contains(Config.TCMCleverRedirectURILocalPath))
            {
                // The first pair containing "code=" wins; "?code=abc&state=x" yields "abc".
                foreach (string data in uri.Query.ToString().Split('&'))
                {
                    if (data.Contains("code="))
                    {
                        LoginVM.Instance.OnTCMCleverResponseReceived(data.Replace("?", "").Replace("code=", ""));
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Walks the query pairs in order and stops at the first pair that matches any branch. For
        /// each pair, the branches are tried top to bottom, and the path tests are case-sensitive
        /// substring checks. Earlier branches take priority, which matters when a path contains
        /// more than one provider name.
        /// </summary>
        private void LoginToThirdParty(string query, Uri uri)
        {
            foreach (string str in query.Split('&'))
            {
                // A username pair on the Campion path takes priority over a code pair on the same
                // path.
                if (str.Contains("username=") && uri.LocalPath.ToString().Contains("campionsso"))
                {
                    LoginVM.Instance.processingGarletixSSO = false;
                    LoginVM.Instance.UserName = LoginVM.Instance.GarletixUserName;
                    LoginVM.Instance.HideCleverLogInScreen();
                    LoginVM.Instance.processingGarletixSSO = false;
                    ComponentVisibilityManager.Instance.CampionLogInVisibility = false;
                    LoginVM.Instance.GarletixErrorvsibility = true;
                    CampionUserNameReceived?.Invoke(null, new EventArgs());
                    LoginVM.Instance.ReLogInVisibility = false;
                    // Takes the text after the first "=", so "?username=bob" gives "bob". This
                    // overwrites the UserName set from GarletixUserName a few lines earlier.
                    LoginVM.Instance.UserName = str.Split('=')[1];
                    LoginVM.Instance.GarletixUserName = "";
                    LoginVM.Instance.RaiseMoveFocus("Password");
                    
                    
                    break;
                }
                else if (VerifyConditions(str, uri, "campionsso")) 
                {
                    LoginToCampion(str);
                    break;
                }
                else if (VerifyConditions(str, uri, "googleclassroom"))
                {
                    LoginVM.Instance.OnGoogleCodeReceived(str.Replace("?", "").Replace("code=", ""));
                    break;
                }
                else if (VerifyConditions(str, uri, "classLink"))
                {
                    LoginVM.Instance.OnClassLinkResponseReceived(str.Replace("?", "").Replace("code=", ""));
                    break;
                }
                else if (VerifyConditions(str, uri, "clever"))
                {
                    LoginVM.Instance.OnCleverResponseReceived(str.Replace("?", "").Replace("code=", ""));
                    break;
                }
                else if (VerifyConditions(str, uri, "tally"))
                {
                    LoginVM.Instance.OnTallyCodeReceived(str.Replace("?", "").Replace("code=", ""));
                    break;
                }
                else if (VerifyConditions(str, uri, "gg4l"))
                {
                    LoginVM.Instance.OnGG4LResponseReceived(str.Replace("?", "").Replace("code=", ""));
                    break;
                }
                else if (str.Contains("username=") && uri.LocalPath.ToString().Contains("saml"))
                {
                    // The whole query is passed on, because LoginToSAML reads the username and
                    // code by position.
                    LoginToSAML(query, str);
                    break;
                }
                else if (VerifyConditions(str, uri, "plural"))
                {
                    LoginVM.Instance.OnPluralResponseReceived(str.Replace("?", "").Replace("code=", ""));
                    break;
                }
                else if (VerifyConditions(str, uri, "lti"))
                {
                    // The whole query is passed on so that LoginToLTI can read the username from
                    // the first pair.
                    LoginToLTI(query,str);
                    break;
                }
            }
        }

        /// <summary>
        /// The username is read only from the first pair, so "?username=ann&amp;code=xyz" gives
        /// "ann" and "xyz". Without a username the handler still runs with an empty name.
        /// Dispatcher.Invoke runs the call on the control's UI thread and waits for it to finish.
        /// </summary>
        private void LoginToLTI(string query,string str)
        {
            string userName = string.Empty;
            if (query.Contains("username"))
                userName = query.Replace("?", "").Split('&')[0].Replace("username=", "");             
            Action thread = () => { LoginVM.Instance.OnLTICodeReceived(userName, str.Replace("?", "").Replace("code=", "")); };
            this.Dispatcher.Invoke(thread);
        }
        /// <summary>
        /// Username and code come from pairs 0 and 1 by position: "?username=ann&amp;code=xyz"
        /// gives "ann" and "xyz". If "username" is absent, both stay empty and the handler is still
        /// called.
        /// </summary>
        private void LoginToSAML(string query,string str)
        {
            string userName = string.Empty;
            string code = string.Empty;
            if (query.Contains("username"))
            {
                userName = query.Replace("?", "").Split('&')[0].Replace("username=", "");
                code = query.Replace("?", "").Split('&')[1].Replace("code=", "");                
            }
            Action thread = () => { LoginVM.Instance.OnSAMLCodeReceived(userName, code); };
            this.Dispatcher.Invoke(thread);
        }        
        /// <summary>
        /// The Campion code is handed on only while no Garletix response data is stored.
        /// </summary>
        private void LoginToCampion(string str)
        {
            if (string.IsNullOrEmpty(CommonUtil._strGarletixResponseData))
                LoginVM.Instance.OnCampionCodeReceived(str.Replace("?", "").Replace("code=", ""));
        }        
        /// <summary>
        /// Both tests are case-sensitive substring checks, so "classLink" does not match
        /// "classlink".
        /// </summary>
        private bool VerifyConditions(string str,Uri uri,string ssoName)
        {
            return str.Contains("code=") && uri.LocalPath.ToString().Contains(ssoName);
        }
        private static bool IsHostOf(Uri uri, string address)
        {
            Uri expected;
            string host = Uri.TryCreate(address, UriKind.Absolute, out expected) ? expected.Host : address;
            return string.Equals(uri.Host, host, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// This method is used when the webpage have completed its operation.
        /// It passes the course data to the SCORM player page.
        /// </summary>
        /// <param name="sender">DTChromeWebBrowser's sender object</param>
        /// <param name="e">WebBrowserDocumentCompletedEventArgs object</param>
        private void ObjBrowser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            // The loader is hidden after every completed document, not only after SCORM pages.
            MainViewModel.Instance.ShowBrowerNavigatingLoader = false;
            DTChromeWebBrowser objWebBrowser=sender as DTChromeWebBrowser;
            if (objWebBrowser.Url.AbsoluteUri.Contains("SCORM-player.html"))
            {
                // The config value is inserted as raw script text, so it must already be a valid
                // JavaScript expression.
                objWebBrowser.ExecuteScript("window.scormData=" + ReaderConfig.Instance.CourseLRSConfig);
                string scormAndActivityParams = JsonConvert.SerializeObject(CourseTocVM.Instance.ScormAndActivityParams);
                // The parameters are serialized twice, so the page receives a JSON string rather
                // than an object. For example, {"A":1} becomes
                // window.receiveMessageFromDevice("{\"A\":1}").
                string scriptToBeExecuted = "window.receiveMessageFromDevice(" + JsonConvert.SerializeObject(scormAndActivityParams) + ")";
                objWebBrowser.ExecuteScript(scriptToBeExecuted);
            }
        }
        /// <summary>
        /// Browser Navigation method.
        /// </summary>
        /// <param name="objNavigationInfoResult"> NavigationInfoEventArgs object which hold the URL and post data required to navigate</param>
        private void Navigate(object sender, NavigationInfoEventArgs e)
        {
            // Requests that arrive before the browser is created are dropped. The loader is shown
            // only after NavigateToProvidedURL returns, which for the dialog path is after the
            // dialog closes.
            if (_objBrowser != null)
            {
                _objNavInfo = e;
                NavigateToProvidedURL();
                MainViewModel.Instance.ShowBrowerNavigatingLoader = true;
            }
        }
        /// <summary>
        /// This method is used to navigate the browser to the provided url, or to open it in a dialog.
        /// </summary>
        private void NavigateToProvidedURL()
        {
            // Null data means a plain GET. An "/indexmb.html" source opens a modal dialog instead,
            // and ShowDialog blocks until it closes, after which the menu is shown.
            if (_objNavInfo.Data == null)
            {
                if (_objNavInfo.Source.Contains("/indexmb.html"))
                {
                    ChromiumBrowserDialog newBrowserDialog = new ChromiumBrowserDialog() { Text = AnalyticsEnabledInternalBrowserManager.Instance.Title };
                    newBrowserDialog.LoadUrl(_objNavInfo.Source);
                    newBrowserDialog.ShowDialog();
                    ComponentViewManager.ShowComponent(Component.Menu);
                    return;
                }
                _objBrowser.Navigate(_objNavInfo.Source);
            }
            else
            {
                // For a POST, cookies are cleared before loading. The body, UTF-8 encoded ("a=1"
                // becomes 3 bytes), is handed to ResourceRequestHandler through a static property.
                DeleteSpecificCookies();
                _objBrowser.Browser.Load(_objNavInfo.Source);
                ResourceRequestHandler.PostDataBytes = Encoding.UTF8.GetBytes(_objNavInfo.Data);
            }
        }
        private void DeleteSpecificCookies()
        {
            // The visitor decides which cookies to delete. It is disposed when the using block
            // ends, including the early return when no manager is available.
            using (var visitor = new CookieHandler())
            {
                var cookieManager = Cef.GetGlobalCookieManager();
                if (cookieManager == null)
                {
                    return;
                }
                cookieManager.VisitAllCookies(visitor);
            }
        }
        private void WFHContainer_KeyUp(object sender, KeyEventArgs e)
        {
            // SystemKey holds L when it is pressed with Alt; the event is also raised only if the
            // key reports a toggled state.
            if (e.SystemKey == Key.L && e.IsToggled)
                Browsertoback?.Invoke(null, EventArgs.Empty);
        }
        /// <summary>
        /// Static, so it is raised with a null sender and reaches every subscriber regardless of
        /// which control instance raised it.
        /// </summary>
        public static event EventHandler Browsertoback;

        #endregion

    }
}
