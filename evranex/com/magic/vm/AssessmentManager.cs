/*
 * Keeps the pending-assessment count shown as a badge and opens assessment pages in the in-app
 * browser. The constructor subscribes to ServiceManager response events. GetCount sends count
 * requests chosen by the V2 config flags, and each response handler updates the counts, caches the
 * raw response in CommonUtil and persists login data. To open an assessment,
 * GetAssessmentV2Feedback stores the id in the static AssessmentId and requests feedback. The
 * feedback handler, or the save-order handler after an errorCode of "2", then calls OpenAssessment
 * with the returned status. Most failures are caught and logged instead of being rethrown.
 */
using evranex.com.utils;
using evranex.com.magic.config;
using evranex.com.magic.vm;
using System;
using MvvmFoundation.Wpf;
using evranex.com.magic.model;
using evranex.com.magic.events;
using evranex.com.magic.interfaces;
using evranex.com.magic.vm.externalComponents;
using System.Text;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Registered with ActionableObjectManager under the key "Assessment", so generic
    /// actionable-object calls reach Open, Delete and HandleUniqueCase here.
    /// </summary>
    public class AssessmentManager : ObservableObject, IActionableObject
    {
        /// <summary>
        /// Single shared instance, created lazily by the Instance getter.
        /// </summary>
        private static AssessmentManager _objInstance;

        /// <summary>
        /// Display form of _iUnreadAssessments, capped at "99+"; written only through the
        /// UnreadAssessments setter.
        /// </summary>
        private string _strUnreadAssessmentCount;
        private int _iUnreadAssessments;
        private bool _bAssessmentViewerVisible;

        /// <summary>
        /// Raised by both OpenAssessment overloads after the viewer flag is set and before the
        /// browser is shown.
        /// </summary>
        public event EventHandler SelectAssessmentIcon;

        /// <summary>
        /// Private, so the Instance getter is the only way to construct it; the null check throws
        /// if a second construction is attempted.
        /// </summary>
        private AssessmentManager()
        {
            if (_objInstance != null)
            {
                throw new InvalidOperationException("AssessmentManager can only be instatiated once.");
            }

            UnreadAssessments = 0;

            AssessmentViewerVisible = false;

            // The legacy combined count and the two V2 counts each arrive on a separate event, so
            // one handler is wired per request type.
            ServiceManager.Instance.GetAssessmentAssignmentCountResponseReceived += new EventHandler<RestServiceResponseEventArgs>(Instance_GetAssessmentAssignmentCountResponseReceived);
            ServiceManager.Instance.GetAssignmentV2CountResponseReceived += OnAssignmentV2CountResponseReceived;
            ServiceManager.Instance.GetAssessmentV2CountResponseReceived += OnAssessmentV2CountResponseReceived;
            ServiceManager.Instance.OnAssessmentV2FeedbackResponseReceived += OnAssessmentV2FeedbackResponseReceived;

            // Reached after the feedback handler asks the service to save an order for errorCode
            // "2"; this handler then opens the assessment.
            ServiceManager.Instance.OnSaveAssessmentOrderForUserResponseReceived += OnSaveAssessmentOrderForUserResponseReceived;
        }

        /// <summary>
        /// The first access constructs and registers the singleton; later accesses return the same
        /// object.
        /// </summary>
        public static AssessmentManager Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new AssessmentManager();
                    ActionableObjectManager.Instance.Register("Assessment", _objInstance);
                }
                return _objInstance;
            }
        }

        /// <summary>
        /// Static because the id must survive from GetAssessmentV2Feedback until its response
        /// handlers call OpenAssessment. A second request sent before the first response arrives
        /// replaces the id those handlers read.
        /// </summary>
        public static string AssessmentId { get; set; }

        public int UnreadAssessments
        {
            get { return _iUnreadAssessments; }

            set
            {
                _iUnreadAssessments = value;
                // For example, 120 gives "99+" and 42 gives "42". Setting this property also
                // raises change notification for UnreadAssessmentCount.
                UnreadAssessmentCount = _iUnreadAssessments > 99 ? "99+" : _iUnreadAssessments.ToString();
                RaisePropertyChanged("UnreadAssessments");
            }
        }

        public bool AssessmentViewerVisible
        {
            get { return _bAssessmentViewerVisible; }

            set
            {
                _bAssessmentViewerVisible = value;
                RaisePropertyChanged("AssessmentViewerVisible");
            }
        }

        public string UnreadAssessmentCount
        {
            get { return _strUnreadAssessmentCount; }

            set
            {
                _strUnreadAssessmentCount = value;
                RaisePropertyChanged("UnreadAssessmentCount");
            }
        }

        /// <summary>
        /// With both V2 flags true, only the two V2 requests are sent. If either flag is false, the
        /// legacy combined request is also sent. Its handler applies only the counts whose V2 flag
        /// is off, so each count has one source. V2 calls use the JWT token; the legacy call uses
        /// the session token.
        /// </summary>
        public void GetCount()
        {
            if (Config.AssignmentV2Enable)
            {
                ServiceManager.Instance.GetAssignmentV2Count(LoginVM.Instance.UserName, Config.Tenant, LoginVM.Instance.JWTToken);
            }
            if (Config.AssessmentV2Enable)
            {
                ServiceManager.Instance.GetAssessmentV2Count(LoginVM.Instance.JWTToken);
            }
            if (!Config.AssignmentV2Enable || !Config.AssessmentV2Enable)
            {
                ServiceManager.Instance.GetAssessmentAssignmentCount(LoginVM.Instance.Token);
            }
        }

        /// <summary>
        /// Only shows the viewer, the browser and its loading popup, then calls ValidateToken; this
        /// overload does no navigation itself.
        /// </summary>
        public void OpenAssessment()
        {
            AssessmentViewerVisible = true;

            if (SelectAssessmentIcon != null)
            {
                SelectAssessmentIcon(this, new EventArgs());
            }

            InternalBrowserManager.Instance.Visible = true;

            ComponentVisibilityManager.Instance.WebBrowserLoadingPopupVisibility = true;

            LoginVM.Instance.ValidateToken(string.Empty);

        }

        /// <summary>
        /// Builds post data for the platform login URL. For example, an IND_USER with tenant "t",
        /// no status, id "A1" and language "en-US" gets
        /// "&amp;hideHeaderFooter=true&amp;landingPage=assessment/authoring/assessment-bank.htm&amp;landingPageParam=|isNative=true|tenant=t",
        /// then Config.AssessmentSuffix, "?A1" and "&amp;lang=en".
        /// </summary>
        public void OpenAssessment(string strAssessmentID, string status = null)
        {
            try
            {
                // Returns before any visibility change, so the viewer is not shown without a
                // connection.
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    return;
                }
                Instance.AssessmentViewerVisible = true;

                if (SelectAssessmentIcon != null)
                {
                    SelectAssessmentIcon(this, new EventArgs());
                }
                // Clears any SSO login-in-progress flags before the browser is reused for the
                // assessment.
                UpdateVisibilities();

                StringBuilder sbAssessmentPostData = new StringBuilder();

                if (LoginVM.Instance.UserTypeInJSON.Equals("IND_USER"))
                {
                    sbAssessmentPostData.Append("&hideHeaderFooter=true&landingPage=assessment/authoring/assessment-bank.htm&landingPageParam=");
                }
                else
                {
                    sbAssessmentPostData.Append("&hideHeaderFooter=true&landingPage=" + Config.StudentPortalURLBase + "/index.html&landingPageParam=");
                }

                sbAssessmentPostData.Append("|isNative=true");
                sbAssessmentPostData.Append("|tenant=");
                sbAssessmentPostData.Append(Config.Tenant);

                // With a status, HandleAssessmentStatus either navigates itself and returns true,
                // or appends a route and returns false. Without a status, the configured suffix
                // and the optional "?id" are used.
                if (!string.IsNullOrEmpty(status))
                {
                    bool isCompleted = HandleAssessmentStatus(status, strAssessmentID, sbAssessmentPostData);
                    if (isCompleted)
                    {
                        // The status handler has already navigated, so the login-URL navigation
                        // below must be skipped.
                        return;
                    }
                }
                else
                {
                    sbAssessmentPostData.Append(Config.AssessmentSuffix);
                    if (!string.IsNullOrEmpty(strAssessmentID))
                    {
                        sbAssessmentPostData.Append("?");
                        sbAssessmentPostData.Append(strAssessmentID);
                    }
                }
                string convertedLanguage = GetLanguageCode();

                if (!string.IsNullOrEmpty(convertedLanguage))
                {
                    sbAssessmentPostData.Append("&lang=");
                    // Only the part before the first hyphen is sent, so "fr-FR" becomes "fr".
                    sbAssessmentPostData.Append(convertedLanguage.Split('-')[0]);
                }

                // The [TOKEN] placeholder in the login URL is replaced with the session token, and
                // the assembled text is passed as the second argument.
                InternalBrowserManager.Instance.NavigateToURL(Config.PlatformLoginURL.Replace("[TOKEN]", LoginVM.Instance.Token), sbAssessmentPostData.ToString());
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AssessmentManager :: OpenAssessment() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Returns true when it has already navigated. The status is lowercased first, so "GRADED"
        /// matches "graded". new and in_progress go straight to assessment-app with user
        /// credentials as query parameters. graded and submitted use the summary page when
        /// AssessmentSummaryPageV2 is set; otherwise they append a hash route and return false. Any
        /// other status appends nothing and returns false.
        /// </summary>
        private bool HandleAssessmentStatus(string status, string strAssessmentID, StringBuilder sbAssessmentPostData)
        {
            bool isCompleted = false;
            status = status.ToLower();

            if (status == "new" || status == "in_progress")
            {
                string launchAssessmentUrl = Config.ServerURL + "assessment-app/?assignmentId=" + strAssessmentID + "&jwtToken=" + LoginVM.Instance.JWTToken + "&userName=" + LoginVM.Instance.UserName + "&token=" + LoginVM.Instance.Token + "&userType=" + LoginVM.Instance.UserTypeInJSON + "&sourceType=device&deviceType=desktop";
                InternalBrowserManager.Instance.NavigateToURL(launchAssessmentUrl);
                isCompleted = true;
            }
            else if (status == "graded")
            {
                if (Config.AssessmentSummaryPageV2)
                {
                    LaunchAssessmentSummaryPage(strAssessmentID, status);
                    isCompleted = true;
                }
                else
                {
                    sbAssessmentPostData.Append("#/dashboard/assessment/graded?assessmentId=" + strAssessmentID);
                    sbAssessmentPostData.Append("|testSummaryOn=true");
                    // The legacy summary route shows the title grid; LaunchAssessmentSummaryPage
                    // hides it.
                    ComponentVisibilityManager.Instance.AssessmentTitleGridVisibilityOnWebPage = true;
                }
            }
            else if (status == "submitted")
            {
                if (Config.AssessmentSummaryPageV2)
                {
                    LaunchAssessmentSummaryPage(strAssessmentID, status);
                    isCompleted = true;
                }
                else
                {
                    sbAssessmentPostData.Append("#/dashboard/assessment/submitted?assessmentId=" + strAssessmentID);
                    sbAssessmentPostData.Append("|testSummaryOn=true");
                    ComponentVisibilityManager.Instance.AssessmentTitleGridVisibilityOnWebPage = true;
                }
            }
            return isCompleted;
        }

        //see a logic in OnAssessmentV2FeedbackResponseReceived to call launchassessment page
        private void LaunchAssessmentSummaryPage(string assessmentID, string status)
        {
            // Falls back to "en" when no language code is available, unlike OpenAssessment, which
            // then omits lang altogether.
            string convertedLanguage = GetLanguageCode();
            string langSuffix = "en";
            if (!string.IsNullOrEmpty(convertedLanguage))
            {
                langSuffix = convertedLanguage.Split('-')[0];
            }
            ComponentVisibilityManager.Instance.AssessmentTitleGridVisibilityOnWebPage = false;

            // Status goes into the hash route, so "graded" gives
            // "#assessment/graded?assessmentId=…".
            string strAssessmentSummaryUrl = Config.ServerURL + "assessment-summary/#assessment/" + status + "?assessmentId=" + assessmentID + "&testSummaryOn=true&hideHeaderFooter=true&deviceType=desktop&jwtToken=" + LoginVM.Instance.JWTToken + "&lang=" + langSuffix;
            InternalBrowserManager.Instance.NavigateToURL(strAssessmentSummaryUrl);
        }

        /// <summary>
        /// Returns an empty string when no language is set, and does not call GetLanguageCode in
        /// that case.
        /// </summary>
        private string GetLanguageCode()
        {
            string language = MultiLanguageViewModel.Instance.GetLanguage();
            string convertedLanguage = string.Empty;
            if (!string.IsNullOrEmpty(language))
            {
                convertedLanguage = MultiLanguageViewModel.Instance.GetLanguageCode(language);
            }

            return convertedLanguage;
        }

        private void UpdateVisibilities()
        {
            // The processing flags are cleared only when at least one SSO login option is visible;
            // otherwise they are left unchanged.
            if (ComponentVisibilityManager.Instance.CampionLogInVisibility || ComponentVisibilityManager.Instance.GoogleLogInVisibility ||
                ComponentVisibilityManager.Instance.SAMLSSOLogInVisibility || ComponentVisibilityManager.Instance.ClassLinkLogInVisibility ||
                ComponentVisibilityManager.Instance.LTISSOLogInVisibility)
            {
                LoginVM.Instance.processingGarletixSSO = false;
                LoginVM.Instance.ProcessingGoogleLogIn = false;
                LoginVM.Instance.ProcessingSAMLLogIn = false;
                LoginVM.Instance.ProcessingClassLinkLogIn = false;
                LoginVM.Instance.ProcessingLTILogIn = false;
            }
        }

        /// <summary>
        /// Title and object id are ignored, and the null status sends it down the suffix path of
        /// OpenAssessment.
        /// </summary>
        public void Open(string strID, string strTitle, string strObjectID)
        {
            OpenAssessment(strID, null);
        }

        public void Delete(string strID)
        {

        }

        public void HandleUniqueCase(string strID, string strAction, string strEntityID, string strTitle)
        {

        }

        /// <summary>
        /// The legacy response carries both counts, and each is applied only while its V2 flag is
        /// off. Convert.ToInt32 on a non-numeric value throws. That exception is caught and logged,
        /// and if it happens on the assessment count, the assignment count is not set.
        /// </summary>
        public void ProcessGetAssessmentAssignmentCountResponse(dynamic dynObj)
        {
            try
            {
                if (dynObj != null && !string.IsNullOrEmpty(dynObj.ToString()))
                {
                    string strCount;
                    if (!Config.AssessmentV2Enable)
                    {
                        strCount = dynObj.pendingAssessmentCount.ToString();
                        UnreadAssessments = Convert.ToInt32(strCount);
                    }

                    if (!Config.AssignmentV2Enable)
                    {
                        strCount = dynObj.pendingAssignmentCount.ToString();
                        MainViewModel.Instance.AssignmentsManager.UnreadAssignments = Convert.ToInt32(strCount);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AssessmentManager :: ProcessGetAssessmentAssignmentCountResponse() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Resets the badge and viewer flag and removes the legacy combined-count subscription.
        /// </summary>
        public void dispose()
        {
            UnreadAssessments = 0;
            AssessmentViewerVisible = false;
            ServiceManager.Instance.GetAssessmentAssignmentCountResponseReceived -= new EventHandler<RestServiceResponseEventArgs>(Instance_GetAssessmentAssignmentCountResponseReceived);
        }

        #region Event Handlers

        /// <summary>
        /// Processing runs before caching and has its own catch, so a bad count still lets the raw
        /// response be cached and persisted.
        /// </summary>
        private void Instance_GetAssessmentAssignmentCountResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            ProcessGetAssessmentAssignmentCountResponse(e.Response);

            try
            {
                // The raw response is kept in CommonUtil before SavePersistenLogInData is called.
                CommonUtil._strAssessmentAssignmentCountResponse = Convert.ToString(e.Response);
                LoginVM.Instance.SavePersistenLogInData();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AssessmentManager :: Instance_GetAssessmentAssignmentCountResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void OnAssignmentV2CountResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            ProcessAssignmentV2CountResponse(e.Response);

            try
            {
                CommonUtil._strAssignmentV2CountResponse = Convert.ToString(e.Response);
                LoginVM.Instance.SavePersistenLogInData();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AssessmentManager :: Instance_GetAssessmentAssignmentCountResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// The V2 assignment response uses a field named pendingCount, not the legacy
        /// pendingAssignmentCount, and is applied only while AssignmentV2Enable is set.
        /// </summary>
        public void ProcessAssignmentV2CountResponse(dynamic dynObj)
        {
            try
            {
                if (dynObj != null)
                {
                    if (Config.AssignmentV2Enable)
                    {
                        MainViewModel.Instance.AssignmentsManager.UnreadAssignments = Convert.ToInt32(dynObj.pendingCount);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AssessmentManager :: ProcessAssignmentV2CountResponse() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        #endregion

        #region AssessmentV2
        /// <summary>
        /// Mirrors the assignment V2 handler: it updates the count first, then caches the raw text
        /// and persists login data.
        /// </summary>
        private void OnAssessmentV2CountResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            ProcessAssessmentV2CountResponse(e.Response);

            try
            {
                CommonUtil._strAssessmentV2CountResponse = Convert.ToString(e.Response);
                LoginVM.Instance.SavePersistenLogInData();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AssessmentManager :: OnAssessmentV2CountResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Writes UnreadAssessments only while AssessmentV2Enable is set, so the legacy handler and
        /// this one never both set it.
        /// </summary>
        public void ProcessAssessmentV2CountResponse(dynamic dynObj)
        {
            try
            {
                if (dynObj != null)
                {
                    if (Config.AssessmentV2Enable)
                    {
                        string strAssessmentV2Count = dynObj.pendingAssessmentCount.ToString();
                        UnreadAssessments = Convert.ToInt32(strAssessmentV2Count);
                    }
                }

            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AssessmentManager :: ProcessAssessmentV2CountResponse() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Returns silently without a network connection or a token. Otherwise it stores the id for
        /// the response handlers and blanks the browser while the request is pending.
        /// </summary>
        public void GetAssessmentV2Feedback(string jwtToken, string assessmentId, string userGuid)
        {
            if (!Network.IsAvailable || string.IsNullOrEmpty(jwtToken))
            {
                return;
            }
            AssessmentId = assessmentId;
            InternalBrowserManager.Instance.NavigateToURL("about:blank");
            ServiceManager.Instance.GetAssessmentV2Feedback(LoginVM.Instance.JWTToken, assessmentId, userGuid);
        }

        /// <summary>
        /// Ignored while the course table of contents is open. Code "200" sets the title and
        /// summary-page flag, then opens the assessment with the returned status. errorCode "2"
        /// asks the service to save an order, and OnSaveAssessmentOrderForUserResponseReceived
        /// opens the assessment afterwards.
        /// </summary>
        private void OnAssessmentV2FeedbackResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            if (!Config.IsCourseTocOpen)
            {
                try
                {
                    dynamic response = e.Response;
                    if (response != null)
                    {
                        if (response.code == "200")
                        {
                            string status = response.status.ToString();
                            string title = response.title.ToString();
                            MainViewModel.Instance.AssessmentTitleOnWebPage = title;
                            Config.AssessmentSummaryPageV2 = response.assessmentSummaryPageV2 ?? false; // Default to false when null
                            OpenAssessment(AssessmentId, status);
                        }
                        else if (response.errorCode != null && response.errorCode == "2")
                        {
                            ServiceManager.Instance.SaveAssessmentOrderForUser(LoginVM.Instance.Token, AssessmentId, LoginVM.Instance.UserName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "AssessmentManager :: OnAssessmentV2FeedbackResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }
        }

        /// <summary>
        /// Opens through the same status path as the feedback handler, but leaves
        /// AssessmentTitleOnWebPage unchanged. Any code other than "200" does nothing.
        /// </summary>
        private void OnSaveAssessmentOrderForUserResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                dynamic response = e.Response;
                if (response != null && response.code == "200")
                {
                    string status = response.status.ToString();
                    Config.AssessmentSummaryPageV2 = response.assessmentSummaryPageV2 ?? false; // Default to false when null
                    OpenAssessment(AssessmentId, status);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AssessmentManager :: OnSaveAssessmentOrderForUserResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        #endregion
    }
}
