/*
 * Hosts a CefSharp Chromium browser inside a WinForms user control and gives it a WebBrowser-like
 * surface: Url, Navigate, GoBack/GoForward, Stop, DocumentText and script execution. The
 * constructor builds the ChromiumWebBrowser, adds it to browserPanel and attaches menu, download
 * and request handlers. It subscribes to title, address, frame-load and loading-state events,
 * which are passed on as this control's own events, several of them marshalled onto the UI thread.
 * m_objUri is the current address shared by the Url property, the Navigate overloads and
 * address-change notifications. The single-string public methods forward their data to
 * application-wide singleton managers, mostly choosing between an Explore manager and a product
 * manager from ExploreViewVisibility and Config.ExploreCurrentTab. Disposing the control
 * unsubscribes the handlers and disposes the browser.
 */
using CefSharp;
using CefSharp.WinForms;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using evranex.com.utils;
using evranex.com.magic.config;
using Newtonsoft.Json;
using evranex.com.magic.vm.Analytics;
using evranex.com.magic.vm;
using System.Windows;
using evranex.com.magic.vm.externalComponents;
using evranex.com.magic.view;

namespace EvdaVo.Wasp3D.Designer
{
    public partial class DTChromeWebBrowser : UserControl
    {
        /// <summary>
        /// Request handler created in the constructor and installed as the browser's
        /// RequestHandler; its Navigating and RenderProcessTerminated events feed this control, and
        /// disposal detaches them through Browser.RequestHandler rather than through this field.
        /// </summary>
        private CefSharp.RequestHandler objRequestHandler;
        /// <summary>
        /// Last known address. The Url setter and both single-argument Navigate overloads write it,
        /// and OnBrowserAddressChanged overwrites it, so Url also follows navigations started
        /// inside the page. It stays null until one of these runs.
        /// </summary>
        private Uri m_objUri;

        /// <summary>
        /// Raised by OnBrowserTitleChanged with the new title, after the parent's Text has been
        /// updated.
        /// </summary>
        public delegate void OnTitleChangeHandler(string sTitle);
        public event OnTitleChangeHandler OnTitleChange;

        /// <summary>
        /// Raised from OnBrowserAddressChanged, so it fires each time the address changes rather
        /// than when frame loading ends.
        /// </summary>
        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

        /// <summary>
        /// Raised from Browser_FrameLoadStart for every frame that starts loading, about:blank
        /// included.
        /// </summary>
        public event WebBrowserNavigatedEventHandler Navigated;

        /// <summary>
        /// Raised from ObjRequestHandler_Navigating; when that arrives off the UI thread it is
        /// raised on the UI thread together with the wait cursor.
        /// </summary>
        public event WebBrowserNavigatingEventHandler Navigating;

        /// <summary>
        /// Forwards the browser's AddressChanged with the original sender and arguments, after
        /// m_objUri has been updated.
        /// </summary>
        public event EventHandler<AddressChangedEventArgs> AddressChanged;

        /// <summary>
        /// Forwarded only for frames whose URL is not about:blank.
        /// </summary>
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;

        /// <summary>
        /// Forwarded for every frame, before the cursor is reset.
        /// </summary>
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        /// <summary>
        /// This and the following delegate/event pairs are raised only through the matching
        /// ObjBoundObject_* method, which moves the call onto the UI thread first.
        /// </summary>
        public delegate void OnViewModeHandler(string view);
        public event OnViewModeHandler OnViewMode;

        public delegate void OnSearchTemplatesHandler(string sSceneRefId, string sTemplateName, string sApprovedBy, string sModifiedBy, string sMetaData, bool bReadOnly, bool bCallKernelController);
        public event OnSearchTemplatesHandler OnSearchTemplates;

        public delegate void OnNavigateURLHandler(string sGoTo);
        public event OnNavigateURLHandler OnNavigateURL;

        public delegate void OnActiveUrlHandler(string sUrl, string sMode, string sID);
        public event OnActiveUrlHandler OnActiveUrl;

        public delegate void OnOpenSceneHandler(string sTemplateID, string sData, bool bTemplate);
        public event OnOpenSceneHandler OnOpenScene;

        public delegate void OnGetPreviousNextHandler(string sType, string sPage);
        public event OnGetPreviousNextHandler OnGetPreviousNext;

        public delegate void OnSortXmlHandler(string sAttributeName);
        public event OnSortXmlHandler OnSortXml;

        public delegate void OnSetUserHandler(string sName, string displayName);
        public event OnSetUserHandler OnSetUser;

        public delegate void OnLogOutHandler();
        public event OnLogOutHandler OnLogOut;

        /// <summary>
        /// The ChromiumWebBrowser created in the constructor; almost every member goes through it.
        /// The disposal handler casts it back to ChromiumWebBrowser, so any other assigned
        /// implementation makes disposal fail into its catch.
        /// </summary>
        public IWinFormsWebBrowser Browser { get; set; }

        public bool WebBrowserShortcutsEnabled { get; set; }
        public bool AllowNavigation { get; set; }
        public bool ScrollBarsEnabled { get; set; }
        public bool ScriptErrorsSuppressed { get; set; }

        /// <summary>
        /// Both are read straight from Browser with no null check.
        /// </summary>
        public bool CanGoForward => Browser.CanGoForward;
        public bool CanGoBack => Browser.CanGoBack;

        public string DocumentText
        {
            get
            {
                try
                {
                    // Blocks until Chromium returns the serialized page markup, because
                    // EvaluateScript waits on the evaluation task.
                    object result = EvaluateScript("document.documentElement.outerHTML");
                    if (result != null)
                    {
                        // EvaluateScript returns a JavascriptResponse boxed as object, so this
                        // cast succeeds whenever result is non-null.
                        JavascriptResponse response = result as JavascriptResponse;
                        if (response.Success)
                        {
                            // A successful evaluation whose Result is null throws here; the catch
                            // below then turns it into an empty string.
                            return response.Result.ToString();
                        }
                    }
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: DocumentText " + ex.Message, ex.StackTrace, Config.WriteLog);
                }

                // Reached when Browser is null, the evaluation failed, or anything threw, so
                // callers see an empty string rather than null.
                return string.Empty;
            }
        }

        public DTChromeWebBrowser()
        {
            try
            {
                // Must run first: it creates browserPanel, which the browser is added to below.
                InitializeComponent();

                BrowserSettings browserSettings = new BrowserSettings();
                browserSettings.Javascript = CefSharp.CefState.Enabled;
                // Starts with an empty address, so nothing loads until Url or Navigate is used.
                ChromiumWebBrowser objBrowser = new ChromiumWebBrowser(string.Empty)
                {
                    Dock = DockStyle.Fill,
                    BrowserSettings = browserSettings
                };

                // With legacy binding, objects registered in the repository are bound when each
                // page's script context is created, without the page having to request the
                // binding.
                objBrowser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;

                // Add it to the form and fill it to the form window.
                browserPanel.Controls.Add(objBrowser);
                browserPanel.BackColor = System.Drawing.Color.White;
                // Assigned only after the browser is in the panel; the rest of the class reaches
                // the browser through this property.
                Browser = objBrowser;
                objBrowser.MenuHandler = new MenuHandler();

                DownloadHandler objDownloadHandler = new DownloadHandler();
                objDownloadHandler.URLDownloadPath = string.Empty;
                objDownloadHandler.URLFileName = string.Empty;

                // The same handler instance is stored in the field and installed on the browser,
                // so both refer to one object.
                objRequestHandler = new CefSharp.RequestHandler();
                objRequestHandler.Navigating += ObjRequestHandler_Navigating;
                objRequestHandler.RenderProcessTerminated += ObjRequestHandler_RenderProcessTerminated;
                objBrowser.RequestHandler = objRequestHandler;
                objBrowser.DownloadHandler = objDownloadHandler;

                // Listen for events
                objBrowser.TitleChanged += OnBrowserTitleChanged;
                objBrowser.AddressChanged += OnBrowserAddressChanged;
                objBrowser.FrameLoadStart += Browser_FrameLoadStart;
                objBrowser.FrameLoadEnd += Browser_FrameLoadEnd;

                // Only this browser event has no matching unsubscription in
                // BrowserTabUserControlDisposed.
                objBrowser.LoadingStateChanged += OnLoadingStateChanged;

                // Ties cleanup of the browser and its event wiring to the disposal of this
                // control.
                Disposed += BrowserTabUserControlDisposed;
            }
            catch (Exception ex)
            {
                // A failure here is logged and swallowed. If it happens before Browser is
                // assigned, members that use Browser without a null check throw later, and most of
                // them log this through their own catch blocks.
                HandleException.ExceptionLogging(Config.LogFile, "WaspWebBrowser ==> WaspWebBrowser() ::: " + ex.Message, "", Config.WriteLog);
            }
        }

        public void saveDataInProductsInfoTable(string strData)
        {
            // Passes the string unchanged to the annotations singleton; the two methods below do
            // the same for update and fetch.
            AnnotationsManager.Instance.SaveDataInProductsInfoTable(strData);
        }

        public void updateDataInProductsInfoTable(string strData)
        {
            AnnotationsManager.Instance.UpdateDataInProductsInfoTable(strData);
        }

        public void getDataFromProductsInfoTable(string strData)
        {
            AnnotationsManager.Instance.FetchDataFromProductsInfoTable(strData);
        }

        // Audio Interface starts
        public void startRecording(string strData)
        {
            // The Explore manager is used only when the explore view is visible and the current
            // tab equals "explore" ignoring case; every other case goes to the product manager. A
            // null ExploreCurrentTab with the view visible makes ToLower throw, and nothing here
            // catches it.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if (Config.ExploreCurrentTab.ToLower() == "explore")
                {
                    ExploreProductResourcesManager.Instance.StartRecording(strData);
                }
                else
                {
                    ProductResourcesManager.Instance.StartRecording(strData);
                }
            }
            else
            {
                ProductResourcesManager.Instance.StartRecording(strData);
            }
        }

        public void stopRecording(string strData)
        {
            // Same routing as startRecording: the Explore manager only for a visible explore view
            // on the "explore" tab, otherwise the product manager.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if (Config.ExploreCurrentTab.ToLower() == "explore")
                {
                    ExploreProductResourcesManager.Instance.StopRecording(strData);
                }
                else
                {
                    ProductResourcesManager.Instance.StopRecording(strData);
                }
            }
            else
            {
                ProductResourcesManager.Instance.StopRecording(strData);
            }
        }

        public void startRecordingV2(string strData)
        {
            // Dispatcher.Invoke is synchronous, so the calling thread waits until the recording
            // view has been created and opened on the WPF UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                int intResourceIndex;
                // A non-numeric or null string fails to parse and leaves the index at -1; for
                // example "3" gives 3 and "abc" gives -1.
                bool convertedSuccessfullyintResourceIndex = int.TryParse(strData, out intResourceIndex);
                int iResourceIndex = -1;
                if (convertedSuccessfullyintResourceIndex)
                {
                    iResourceIndex = intResourceIndex;
                }
                // The view receives this control's Browser, so it talks to the same Chromium
                // instance that made the request.
                RecordingView objRecord = new evranex.com.magic.view.RecordingView(iResourceIndex, Browser, true);
                objRecord.OpenViewInWindow(objRecord);
            }));
        }

        public void onCallbackReceived(string action)
        {

        }

        public void deleteResourceFile(string strData)
        {
            // Same Explore-or-product routing as the other resource methods.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if (Config.ExploreCurrentTab.ToLower() == "explore")
                {
                    ExploreProductResourcesManager.Instance.DeleteResourceFile(strData);
                }
                else
                {
                    ProductResourcesManager.Instance.DeleteResourceFile(strData);
                }
            }
            else
            {
                ProductResourcesManager.Instance.DeleteResourceFile(strData);
            }
            
        }

        public void getProductResourcesData(string strData)
        {
            // Same Explore-or-product routing; the string is passed through unchanged.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if (Config.ExploreCurrentTab.ToLower() == "explore")
                {
                    ExploreProductResourcesManager.Instance.GetProductResourcesData(strData);
                }
                else
                {
                    ProductResourcesManager.Instance.GetProductResourcesData(strData);
                }
            }
            else
            {
                ProductResourcesManager.Instance.GetProductResourcesData(strData);
            }
        }

        public void getResourceTypeData(string strData)
        {
            // Same routing as getProductResourcesData.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if (Config.ExploreCurrentTab.ToLower() == "explore")
                {
                    ExploreProductResourcesManager.Instance.GetResourceTypeData(strData);
                }
                else
                {
                    ProductResourcesManager.Instance.GetResourceTypeData(strData);
                }
            }
            else
            {
                ProductResourcesManager.Instance.GetResourceTypeData(strData);
            }
        }

        public void updateResourceSubmitStatus(string strData)
        {
            // Same routing; the product manager handles every case except a visible explore view
            // on the "explore" tab.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if (Config.ExploreCurrentTab.ToLower() == "explore")
                {
                    ExploreProductResourcesManager.Instance.UpdateResourceSubmitStatus(strData);
                }
                else
                {
                    ProductResourcesManager.Instance.UpdateResourceSubmitStatus(strData);
                }
            }
            else
            {
                ProductResourcesManager.Instance.UpdateResourceSubmitStatus(strData);
            }
            
        }

        public void playPauseReplayStopAudio(string strData)
        {
            // Same routing as the recording methods.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if (Config.ExploreCurrentTab.ToLower() == "explore")
                {
                    ExploreProductResourcesManager.Instance.PlayPauseReplayStopAudio(strData);
                }
                else
                {
                    ProductResourcesManager.Instance.PlayPauseReplayStopAudio(strData);
                }
            }
            else
            {
                ProductResourcesManager.Instance.PlayPauseReplayStopAudio(strData);
            }
            
        }

        public void findAudioDuration(string strData)
        {
            // Same routing as the other audio methods.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if (Config.ExploreCurrentTab.ToLower() == "explore")
                {
                    ExploreProductResourcesManager.Instance.FindAudioDuration(strData);
                }
                else
                {
                    ProductResourcesManager.Instance.FindAudioDuration(strData);
                }
            }
            else
            {
                ProductResourcesManager.Instance.FindAudioDuration(strData);
            }
        }

        public void playSpeech(string strData)
        {
            // Only this speech method uses its argument; pause, resume and stop ignore strData.
            TextToSpeech.Instance.PlaySpeech(strData);
        }
        public void pauseSpeech(string strData)
        {
            TextToSpeech.Instance.PauseSpeech();
        }

        public void resumeSpeech(string strData)
        {
            TextToSpeech.Instance.ResumeSpeech();
        }

        public void stopSpeech(string strData)
        {
            TextToSpeech.Instance.StopSpeech();
        }

        public void addAnalyticsData(string strData)
        {
            // With the course table of contents open, only selected statements are handled here
            // and everything else is dropped; otherwise the raw string goes to the analytics
            // manager under "product".
            if (Config.IsCourseTocOpen)
            {
                // A null strData makes DeserializeObject throw, and this method has no catch, so
                // the exception reaches the caller.
                dynamic message = JsonConvert.DeserializeObject(strData);
                if (message != null)
                {
                    // The payload is a wrapper whose data field holds a second JSON document. A
                    // missing data field makes this ToString throw a runtime binding error, which
                    // is not caught.
                    if (!string.IsNullOrEmpty(message.data.ToString()))
                    {
                        dynamic json = JsonConvert.DeserializeObject(message.data.ToString());
                        // The null-conditional chain turns a missing verb or id into null, which
                        // leads to an empty verb below.
                        string activityState = json?.verb?.id?.Value.ToString();
                        // The verb is the last path segment of the verb id: an id ending in
                        // "/terminated" gives "terminated", and an id without a slash is kept
                        // whole because LastIndexOf returns -1 and Substring(0) returns the full
                        // string.
                        string verb = !string.IsNullOrEmpty(activityState) ? activityState.Substring(activityState.LastIndexOf('/') + 1) : string.Empty;
                        // The comparison is case-sensitive, so "Read" is not forwarded.
                        if (verb.Equals("read") || verb.Equals("terminated"))
                        {
                            double timeSpent; string pageNo;
                            GetTimeSpentAndPageNo(json, out timeSpent, out pageNo);
                            CourseTocView.SendTinCanOnTerminate(verb, timeSpent,  pageNo);
                        }
                    }
                }
            }
            else
            {
                AnalyticsManager.Instance.AddTransactionData(strData, "product");
            }
        }

        private void GetTimeSpentAndPageNo(dynamic json, out double timeSpent, out string pageNo)
        {
            // These defaults are returned if the statement has no object or parsing fails partway.
            timeSpent = -1;
            pageNo = "";
            try
            {
                if (json["object"] != null)
                {
                    string ObjID = Convert.ToString(json["object"]["id"]);
                    // The page number is the last path segment of object.id; for example an id
                    // ending in "/page/12" gives "12".
                    pageNo = !string.IsNullOrEmpty(ObjID) ? ObjID.Substring(ObjID.LastIndexOf('/') + 1) : string.Empty;
                    // A missing definition gives null, and indexing that null throws; the catch
                    // logs it, pageNo keeps any value already set and timeSpent stays -1.
                    var extension = json["object"]["definition"]["extensions"];
                    foreach (var item in extension)
                    {
                        // The first extension whose key contains "/timeSpent" wins, and the
                        // dynamic value is converted to double on assignment.
                        if (item.Name.Contains("/timeSpent"))
                        {
                            timeSpent = item.Value;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser ==> GetTimeSpentAndPageNo() ::: " + ex.Message, "", Config.WriteLog);
            }
        }

        public void storeSapphireLog (string strData)
        {
        }

        public void validateToken(string strJSON)
        {
        }

        public void launchPage(string json)
        {
            try
            {
                dynamic data = JsonConvert.DeserializeObject(json);
                // Two payload shapes are accepted: urlData holding a full URL, or
                // internalProductPageNo holding "id/page".
                if (data.urlData != null)
                {
                    // A relative or malformed URL throws UriFormatException, which the outer catch
                    // logs.
                    Uri newUri = new Uri(data.urlData.Value);
                    var type = System.Web.HttpUtility.ParseQueryString(newUri.Query).Get("type");
                    // Only the "fixedlayout" type, ignoring case, launches anything; other types
                    // or a missing type do nothing. This branch always uses the product view model
                    // with an empty page.
                    if (!string.IsNullOrEmpty(type) && type.ToLower().Equals("fixedlayout"))
                    {
                        var id = System.Web.HttpUtility.ParseQueryString(newUri.Query).Get("id");
                        ProductsViewModel.Instance.LaunchPage(id, "");
                    }
                }
                else
                {
                    // Same Explore-or-product routing as the resource methods; ToLower on a null
                    // tab throws and is logged below.
                    if ( ComponentVisibilityManager.Instance.ExploreViewVisibility)
                    {
                        /*1. Check If current tab is "Explore" then call explore view*/
                        if (Config.ExploreCurrentTab.ToLower() == "explore")
                        {
                            // "123/45" becomes LaunchPage("123", "45"). A value without a slash
                            // has no index 1, so this throws and is logged; parts after the second
                            // slash are ignored.
                            ExploreProductsViewModel.Instance.LaunchPage(data.internalProductPageNo.Value.ToString().Split('/')[0].ToString(), data.internalProductPageNo.Value.ToString().Split('/')[1].ToString());
                        }
                        //2. Else product launch
                        else
                        {
                            ProductsViewModel.Instance.LaunchPage(data.internalProductPageNo.Value.ToString().Split('/')[0].ToString(), data.internalProductPageNo.Value.ToString().Split('/')[1].ToString());
                        }
                    }
                    else
                    {
                        ProductsViewModel.Instance.LaunchPage(data.internalProductPageNo.Value.ToString().Split('/')[0].ToString(), data.internalProductPageNo.Value.ToString().Split('/')[1].ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: launchPage() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void flipToShareRedirection(string json)
        {
            try
            {
                // A null or empty argument does nothing.
                if (!string.IsNullOrEmpty(json))
                {
                    dynamic data = JsonConvert.DeserializeObject(json);
                    Uri newUri = new Uri(data.urlData.Value);
                    var id = System.Web.HttpUtility.ParseQueryString(newUri.Query).Get("id");
                    var page_no= System.Web.HttpUtility.ParseQueryString(newUri.Query).Get("page_no");
                    // Only the part before the first hyphen is kept, so "12-13" gives "12". A URL
                    // without page_no leaves it null, and Split then throws into the catch.
                    page_no = page_no.Split('-')[0].Trim();
                    // Same Explore-or-product routing as launchPage.
                    if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                    {
                        /*1. Check If current tab is "Explore" then call explore view*/
                        if (Config.ExploreCurrentTab.ToLower() == "explore")
                        {
                            ExploreProductsViewModel.Instance.LaunchPage(id, page_no);
                        }
                        //2. Else product launch
                        else
                        {
                            ProductsViewModel.Instance.LaunchPage(id, page_no);
                        }
                    }
                    else
                    {
                        ProductsViewModel.Instance.LaunchPage(id, page_no);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: flipToShareRedirection() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void sessionExpired(string strData)
        {
            try
            {
                // The argument is ignored; session expiry is delegated entirely to the login view
                // model.
                LoginVM.Instance.ExpireSession();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: sessionExpired() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void getAudioPath(string strData)
        {
            try
            {
                // strData is the name of a script function to call back, and surrounding
                // whitespace is removed before checking it.
                string callback = strData == null ? string.Empty : strData.Trim();
                // Only a plain identifier or a dotted chain of identifiers passes, such as
                // "player.setPath"; anything with spaces, brackets, quotes or parentheses, and the
                // empty string, is rejected and logged.
                if (!Regex.IsMatch(callback, @"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$"))
                {
                    HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: getAudioPath() invalid callback name", "", Config.WriteLog);
                    return;
                }
                // Serializing the path gives a quoted string literal with backslashes and quotes
                // escaped, so C:\a reaches the page as "C:\\a". A null path is sent as an empty
                // string, and the answer arrives asynchronously as a call to the function, not as
                // a return value.
                Browser.ExecuteScriptAsync(callback + "(" + JsonConvert.SerializeObject(AudioManager.Instance.AudioPath ?? string.Empty) + ")");
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: getAudioPath() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void ObjRequestHandler_RenderProcessTerminated(IWebBrowser browser, CefTerminationStatus status)
        {
            try
            {
                // Only a killed render process triggers a reload of the current address; other
                // termination statuses leave the browser as it is.
                if (status == CefTerminationStatus.ProcessWasKilled)
                {
                    /*  Reload the page on Render Process Terminate*/
                    LoadUrl(browser.Address);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: ObjRequestHandler_RenderProcessTerminated() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        #region BoundObject
        private void ObjBoundObject_OnLogOut()
        {
            // Control.Invoke is synchronous, so the raising thread waits until every subscriber
            // has finished; with no subscribers nothing happens. Each method in this region
            // follows this pattern.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    OnLogOut?.Invoke();
                }));
            }
            else
            {
                OnLogOut?.Invoke();
            }
        }

        private void ObjBoundObject_OnSetUser(string sName, string displayName)
        {
            // Same UI-thread marshalling as ObjBoundObject_OnLogOut, passing both names through
            // unchanged.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    OnSetUser?.Invoke(sName, displayName);
                }));
            }
            else
            {
                OnSetUser?.Invoke(sName, displayName);
            }
        }

        private void ObjBoundObject_OnViewMode(string view)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    OnViewMode?.Invoke(view);
                }));
            }
            else
            {
                OnViewMode?.Invoke(view);
            }
        }

        private void ObjBoundObject_OnSortXml(string sAttributeName)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    OnSortXml?.Invoke(sAttributeName);
                }));
            }
            else
            {
                OnSortXml?.Invoke(sAttributeName);
            }
        }

        private void ObjBoundObject_OnSearchTemplates(string sSceneRefId, string sTemplateName, string sApprovedBy, string sModifiedBy, 
            string sMetaData, bool bReadOnly, bool bCallKernelController)
        {
            // All seven arguments are passed through unchanged once on the UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    OnSearchTemplates?.Invoke(sSceneRefId, sTemplateName, sApprovedBy, sModifiedBy, sMetaData, bReadOnly, bCallKernelController);
                }));
            }
            else
            {
                OnSearchTemplates?.Invoke(sSceneRefId, sTemplateName, sApprovedBy, sModifiedBy, sMetaData, bReadOnly, bCallKernelController);
            }
        }

        private void ObjBoundObject_OnOpenScene(string sTemplateID, string sData, bool bTemplate)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    OnOpenScene?.Invoke(sTemplateID, sData, bTemplate);
                }));
            }
            else
            {
                OnOpenScene?.Invoke(sTemplateID, sData, bTemplate);
            }
        }

        private void ObjBoundObject_OnNavigateURL(string sGoTo)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    OnNavigateURL?.Invoke(sGoTo);
                }));
            }
            else
            {
                OnNavigateURL?.Invoke(sGoTo);
            }
        }

        private void ObjBoundObject_OnGetPreviousNext(string sType, string sPage)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    OnGetPreviousNext?.Invoke(sType, sPage);
                }));
            }
            else
            {
                OnGetPreviousNext?.Invoke(sType, sPage);
            }
        }

        private void ObjBoundObject_OnActiveUrl(string sUrl, string sMode, string sID)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    OnActiveUrl?.Invoke(sUrl, sMode, sID);
                }));
            }
            else
            {
                OnActiveUrl?.Invoke(sUrl, sMode, sID);
            }
        }
        #endregion BoundObject

        public Uri Url
        {
            get { return m_objUri; }
            set
            {
                // The field is written even when Browser is null, so the address is kept without
                // being loaded. A null value throws on AbsoluteUri whenever Browser exists.
                m_objUri = value;
                if (Browser != null)
                {
                    Browser.Load(m_objUri.AbsoluteUri);
                }
            }
        }

        private void BrowserTabUserControlDisposed(object sender, EventArgs e)
        {
            try
            {
                // Expects Browser to be the ChromiumWebBrowser from the constructor; a null or
                // different browser throws, and the catch logs it with the browser left
                // undisposed.
                ChromiumWebBrowser objBrowser = (ChromiumWebBrowser)Browser;
                // Detaches this handler first so it cannot run a second time for the same control.
                Disposed -= BrowserTabUserControlDisposed;
                if (objBrowser.RequestHandler != null)
                {
                    // Assumes the installed handler is still a CefSharp.RequestHandler; another
                    // type gives null here, and the following lines throw into the catch.
                    CefSharp.RequestHandler objCefRequestHandler = objBrowser.RequestHandler as CefSharp.RequestHandler;
                    objCefRequestHandler.Navigating -= ObjRequestHandler_Navigating;
                    objCefRequestHandler.RenderProcessTerminated -= ObjRequestHandler_RenderProcessTerminated;
                }

                objBrowser.TitleChanged -= OnBrowserTitleChanged;
                objBrowser.AddressChanged -= OnBrowserAddressChanged;
                objBrowser.FrameLoadEnd -= Browser_FrameLoadEnd;
                objBrowser.FrameLoadStart -= Browser_FrameLoadStart;
                // Disposed last, after every handler that could call back into this control has
                // been removed.
                objBrowser.Dispose();
            }
            catch (Exception ex)
            {
                
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: BrowserTabUserControlDisposed() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void InvokeOnUiThreadIfRequired(Action action)
        {
            // Runs the action synchronously on the UI thread, or directly when already there.
            if (this.InvokeRequired) this.Invoke(action); else action();
        }

        private void OnBrowserTitleChanged(object sender, TitleChangedEventArgs args)
        {
            this.InvokeOnUiThreadIfRequired(() =>
            {
                // Updates the hosting container's text; a control with no parent throws here, and
                // this handler has no catch.
                this.Parent.Text = args.Title;
            });
            
            // Raised on whatever thread delivered the title change, not marshalled like the Text
            // update above.
            this.OnTitleChange?.Invoke(args.Title);
        }

        public void OnBrowserAddressChanged(object sender, AddressChangedEventArgs args)
        {
            // Requires an absolute address; anything Uri cannot parse throws out of this handler,
            // which has no catch.
            m_objUri = new Uri(args.Address);
            AddressChanged?.Invoke(sender, args);
            // Uses Url, which now holds the address just parsed, so subscribers see the new
            // location.
            DocumentCompleted?.Invoke(this, new WebBrowserDocumentCompletedEventArgs(Url));
        }

        private void OnLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            // Acts only when loading stops; the start of a load is ignored here.
            if (!e.IsLoading)
            {
                //To Solve Issue where the page loader stops when the page is available offline
                MainViewModel.Instance.ShowBrowerNavigatingLoader = false;
                this.OverrideAlert();
            }
        }

        private void OverrideAlert()
        {
        }

        private void SetCanGoBack(bool canGoBack)
        {
        }

        private void SetCanGoForward(bool canGoForward)
        {
        }

        private void Browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            try
            {
                // Subscribers are not told about frames loading about:blank; the comparison
                // ignores case.
                if (this.FrameLoadStart != null && string.Compare(e.Url, "about:blank", true) != 0)
                {
                    this.FrameLoadStart(sender, e);
                }

                // For details on this WebBrowser event please refer to http://msdn.microsoft.com/en-us/library/ms534360.aspx
                Navigated?.Invoke(this, new WebBrowserNavigatedEventArgs(new Uri(e.Url)));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: Browser_FrameLoadStart() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            try
            {
                FrameLoadEnd?.Invoke(sender, e);
                // The cursor is reset only when the event arrives off the UI thread, matching
                // ObjRequestHandler_Navigating, which sets the wait cursor only in that case.
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() => { this.Cursor = Cursors.Default; }));
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: Browser_FrameLoadEnd() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void ObjRequestHandler_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() =>
                    {
                        // The wait cursor is set before subscribers run and stays until
                        // Browser_FrameLoadEnd resets it.
                        this.Cursor = Cursors.WaitCursor;
                        Navigating?.Invoke(this, e);
                    }));
                }
                else
                {
                    // On the UI thread the event is raised without any cursor change.
                    Navigating?.Invoke(this, e);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: ObjRequestHandler_Navigating() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Executes the script.
        /// </summary>
        /// <param name="script">The script.</param>
        public void ExecuteScript(string script)
        {
            try
            {
                // Returns at once without waiting; errors thrown by the script are not reported
                // back, and the catch only sees failures in making the call.
                Browser.ExecuteScriptAsync(script);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: ExecuteScript() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Evaluates the script.
        /// </summary>
        /// <param name="script">The script.</param>
        public object EvaluateScript(string script)
        {
            try
            {
                if (this.Browser != null)
                {
                    // Wait blocks the calling thread until Chromium answers, so a call from the UI
                    // thread holds it for the whole evaluation. A faulted task throws from Wait
                    // and ends in the catch, giving null.
                    Task<JavascriptResponse> task = this.Browser.EvaluateScriptAsync(script);
                    task.Wait();
                    return task.Result;
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: EvaluateScript() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

            return null;
        }

        /// <summary>
        /// Navigates the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        public void Navigate(string source)
        {
            try
            {
                // The string must be an absolute URI. When parsing fails, the exception is logged
                // and both the stored address and the page are left unchanged.
                m_objUri = new Uri(source);
                LoadUrl(m_objUri);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: Navigate1() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Navigates the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        public void Navigate(Uri source)
        {
            try
            {
                // The address is stored before loading; a null source is stored as null and then
                // throws on AbsoluteUri, which is logged.
                m_objUri = source;
                LoadUrl(source.AbsoluteUri);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: Navigate2() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Navigates to the specified URL using the POST http method.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="postDataBytes">The post data bytes.</param>
        /// <param name="contentType">The HttpHeader content type to be used</param>
        public void Navigate(string url, byte[] postDataBytes, string contentType)
        {
            // This overload has no catch and does not update m_objUri; failures reach the caller,
            // and the address changes only when the browser reports it.
            var frame = Browser.GetMainFrame();
            var request = frame.CreateRequest(true);
            request.Url = url;
            request.Method = "POST";

            request.InitializePostData();
            // The body is a single post data element holding all the bytes as given.
            var postData = request.PostData.CreatePostDataElement();
            postData.Bytes = postDataBytes;
            request.PostData.AddElement(postData);

            // The request gets a fresh header collection with only Content-Type set.
            var headers = new NameValueCollection { { "Content-Type", contentType } };
            request.Headers = headers;
            frame.LoadRequest(request);
        }

        private void BackButtonClick(object sender, System.EventArgs e)
        {
            try
            {
                // Same behaviour as GoBack, with its own log label.
                Browser.Back();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: BackButtonClick() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void ForwardButtonClick(object sender, System.EventArgs e)
        {
            try
            {
                // Same behaviour as GoForward, with its own log label.
                Browser.Forward();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: ForwardButtonClick() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Goes the forward.
        /// </summary>
        public void GoForward()
        {
            try
            {
                // Exceptions are logged rather than thrown; CanGoForward can be checked first.
                Browser.Forward();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: GoForward() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Goes the back.
        /// </summary>
        public void GoBack()
        {
            try
            {
                // Exceptions are logged rather than thrown; CanGoBack can be checked first.
                Browser.Back();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: GoBack() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Used by Navigate(Uri) and by the reload after a killed render process; it loads without
        /// touching m_objUri.
        /// </summary>
        private void LoadUrl(string url)
        {
            try
            {
                ((IWebBrowser)Browser).Load(url);
            }
            catch(Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: LoadUrl() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Used by Navigate(string), which has already stored the parsed Uri.
        /// </summary>
        private void LoadUrl(Uri url)
        {
            try
            {
                ((IWebBrowser)Browser).Load(url.AbsoluteUri);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: LoadUrl() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        internal void Stop()
        {
            try
            {
                // Exceptions are logged, including the null-reference case when the constructor
                // failed before Browser was assigned.
                Browser.Stop();
            }
            catch(Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DTChromeWebBrowser :: Stop() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
    }
}
