using System;
using System.Windows;
using MvvmFoundation.Wpf;
using evranex.com.magic.config;
using evranex.com.magic.vm.externalComponents;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.utils;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Singleton view model for the homework feature. It requests pending counts and opens the
    /// assignment page in the built-in browser.
    /// </summary>
    public class AssignmentsVM : ObservableObject
    {
        private static AssignmentsVM _objInstance;
        private AssignmentsVM()
        {
            // Only the Instance getter should construct this. A second construction throws, so the
            // event handlers below are attached once.
            if (_objInstance != null)
            {
                throw new InvalidOperationException("AssignmentsVM can be instantiated only once. " +
                    "Please use Instance getter for reference.");
            }

            ServiceManager.Instance.OnAssignmentV2FeedbackResponseReceived += OnAssignmentV2FeedbackResponseReceived;
            ServiceManager.Instance.OnAssignmentV1FeedbackResponseReceived += OnAssignmentV1FeedbackResponseReceived;
        }

        public void GetCount()
        {
            // The assessment count is requested unless both V2 flags are on. With assignment V2 on
            // and assessment V2 off, both requests go out.
            if (!Config.AssignmentV2Enable || !Config.AssessmentV2Enable)
                ServiceManager.Instance.GetAssessmentAssignmentCount(LoginVM.Instance.Token);
            if(Config.AssignmentV2Enable)
                ServiceManager.Instance.GetAssignmentV2Count(LoginVM.Instance.UserName, Config.Tenant, LoginVM.Instance.JWTToken);
        }

        public static AssignmentsVM Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new AssignmentsVM();
                }
                return _objInstance;
            }
        }

        public string UnreadAssignmentsCount
        {
            get
            {
                return _strUnreadAssignmentsCount;
            }
            set
            {
                _strUnreadAssignmentsCount = value;
                RaisePropertyChanged("UnreadAssignmentsCount");
            }
        }


        public int UnreadAssignments
        {
            get
            {
                return _iUnreadAssignments;
            }
            set
            {
                _iUnreadAssignments = value;
                // Setting this also refreshes the display text, e.g. 42 gives "42" and 150 gives
                // "99+".
                UnreadAssignmentsCount = _iUnreadAssignments > 99 ? "99+" : _iUnreadAssignments.ToString();
                RaisePropertyChanged("UnreadAssignments");
            }
        }

        public bool AssignmentViewerVisible
        {
            get
            {
                return _bAssignmentViewerVisible;
            }
            set
            {
                _bAssignmentViewerVisible = value;
                RaisePropertyChanged("AssignmentViewerVisible");
            }
        }

        private int _iUnreadAssignments;
        private string _strUnreadAssignmentsCount;
        private bool _bAssignmentViewerVisible;
        private bool _bAssignmentButtonVisibility;
        private string AssignmentId;
        public void AssignmentHeaderIconClicked(string assignmentId = null,string status = null)
        {
            try
            {
                // Without a network the viewer is not shown and only a message appears.
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    return;
                }
                AssignmentViewerVisible = true;
                UpdateVisibilities();
                var qParam = new System.Text.StringBuilder();
                // Landing page parameters are joined with '|' inside the landingPageParam value.
                qParam.Append("&hideHeaderFooter=true&landingPage=" + Config.StudentPortalURLBase + "/index.html&landingPageParam=");
                qParam.Append("|isNative=true");
                qParam.Append("|tenant=");
                qParam.Append(Config.Tenant);
                // When an assignment id is given, status is required. Only "evaluated" and "draft"
                // (any case) add a route. Any other status adds nothing.
                if (!string.IsNullOrEmpty(assignmentId))
                {
                    if (status.ToLower() == "evaluated")
                        qParam.Append("#/dashboard/homework/graded?assignmentId=" + assignmentId);
                    else if (status.ToLower()  == "draft")
                        qParam.Append("#/dashboard/homework/edit?assignmentId=" + assignmentId);
                }
                else
                {
                    qParam.Append(Config.AssignmentSuffix);
                }
                string langCode = MultiLanguageViewModel.Instance.GetLanguage();
                string selectedLangCode = "";
                if (!string.IsNullOrEmpty(langCode))
                {
                    selectedLangCode = MultiLanguageViewModel.Instance.GetLanguageCode(langCode);
                }
                if (!string.IsNullOrEmpty(selectedLangCode))
                {
                    qParam.Append("&lang=");
                    // Only the language part of the code is sent, e.g. "en-US" becomes "en".
                    qParam.Append(selectedLangCode.Split('-')[0]);
                }

                // The [TOKEN] placeholder in the login URL is replaced with the current login
                // token.
                InternalBrowserManager.Instance.NavigateToURL(Config.PlatformLoginURL.Replace("[TOKEN]", LoginVM.Instance.Token), qParam.ToString());
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the viewer may already be marked
                // visible.
                HandleException.ExceptionLogging(Config.LogFile, "AssignmentsVM :: AssignmentHeaderIconClicked() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        private void UpdateVisibilities()
        {
            // If any SSO login option is visible, all SSO processing flags are cleared before the
            // browser is used.
            if (ComponentVisibilityManager.Instance.CampionLogInVisibility
                || ComponentVisibilityManager.Instance.GoogleLogInVisibility
                || ComponentVisibilityManager.Instance.SAMLSSOLogInVisibility
                || ComponentVisibilityManager.Instance.ClassLinkLogInVisibility
                || ComponentVisibilityManager.Instance.LTISSOLogInVisibility
                )
            {
                LoginVM.Instance.processingGarletixSSO = false;
                LoginVM.Instance.ProcessingGoogleLogIn = false;
                LoginVM.Instance.ProcessingSAMLLogIn = false;
                LoginVM.Instance.ProcessingClassLinkLogIn = false;
                LoginVM.Instance.ProcessingLTILogIn = false;
            }
        }

        public void GetAssignmentV2Feedback(string userName, string tenant, string jwtToken, string assignmentId)
        {
            if (!Network.IsAvailable || string.IsNullOrEmpty(jwtToken))
            {
                return;
            }
            // The id is kept for the response handler. A second request before the response
            // arrives replaces it.
            AssignmentId = assignmentId;
            // The browser shows a blank page until the feedback response opens the assignment
            // view.
            InternalBrowserManager.Instance.NavigateToURL("about:blank");
            ServiceManager.Instance.GetAssignmentV2Feedback(LoginVM.Instance.UserName, Config.Tenant, LoginVM.Instance.JWTToken, assignmentId);

        }

        public void GetAssignmentV1Feedback(  string assignmentId)
        {
            if (!Network.IsAvailable || string.IsNullOrEmpty(LoginVM.Instance.JWTToken))
            {
                return;
            }
            AssignmentId = assignmentId;
            InternalBrowserManager.Instance.NavigateToURL("about:blank");
            ServiceManager.Instance.GetAssignmentV1Feedback(LoginVM.Instance.Token,Config.Tenant,LoginVM.Instance.JWTToken,  assignmentId);

        }

        private void OnAssignmentV2FeedbackResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                dynamic response = e.Response;
                // A null or non-200 response opens nothing.
                if (response != null && response.code == "200")
                {
                    // Only the first detail entry decides which view opens.
                    var status = response.assignmentDetailVOList[0].homeworkStatus.ToString();
                    if (!string.IsNullOrEmpty(status))
                        AssignmentHeaderIconClicked(AssignmentId, status);

                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AssignmentsVM :: OnAssignmentV2FeedbackResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);

            }
        }

        private void OnAssignmentV1FeedbackResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                dynamic response = e.Response;
                if (response != null && response.code == "200")
                {
                    // If the detail or its status is missing, the general assignment page opens
                    // instead.
                    if (response.assignmentDetailVOList != null && response.assignmentDetailVOList[0] != null)
                    {
                        var status = response.assignmentDetailVOList[0].homeworkStatus.ToString();
                        if (!string.IsNullOrEmpty(status))
                            AssignmentHeaderIconClicked(AssignmentId, status);
                        else
                            AssignmentHeaderIconClicked();
                    }
                    else
                        AssignmentHeaderIconClicked();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AssignmentsVM :: OnAssignmentV1FeedbackResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);

            }
        }

        public bool AssignmentButtonVisibility
        {
            get
            {
                return _bAssignmentButtonVisibility;
            }

            set
            {
                _bAssignmentButtonVisibility = value;
                RaisePropertyChanged("AssignmentButtonVisibility");
            }
        }
    }
}
