/*
 * Code-behind for a WPF user control that shows a course's table of contents and hosts the viewers
 * that open its content. The constructor creates the view's lists and dictionary, subscribes to
 * download, archive, product-launch and navigation events from view models and services, and fills
 * the labels and the content-locked message box with localized text. Requests from the embedded
 * browser reach OnBackToCourseToc and run on the UI thread. Assessment V2 feedback responses come
 * from the shared ServiceManager, so they are acted on only while Config.IsCourseTocOpen is true.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xaml;
using Airhack;
using CefSharp;
using CefSharp.WinForms;
using evranex.com.magic.events;
using evranex.com.magic.config;
using evranex.com.magic.constants;
using evranex.com.magic.model;
using evranex.com.magic.view;
using evranex.com.magic.view.externalComponents;
using evranex.com.magic.vm;
using evranex.com.utils;
using evranex.WebBrowser;
using MvvmFoundation.Wpf;
using Window = System.Windows.Window;
using evranex.com.magic.view.PDFTron;
using HtmlAgilityPack;
using model;
using System.Runtime.CompilerServices;
using Microsoft.AppCenter.Crashes;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for CourseTocView.xaml
    /// </summary>
    public partial class CourseTocView : UserControl
    {
        string ImagePath = "pack://application:,,,/resources/images/FolderHierarchy/";
        bool showToc = true;
        private bool mouseOverArrow = false;
        private bool mouseOverDownloadImage = false;
        /// <summary>
        /// Static, so one launched product ID is shared by every instance of this view.
        /// </summary>
        private static string activeLaunchedProductID;
        private int activeLaunchedProductIndex;
        /// <summary>
        /// Starts at -1, which is outside any list index.
        /// </summary>
        private int prevActiveLaunchedProductIndex = -1;
        string artifactID;

        private List<Tuple<string, int, object>> mapper;
        private List<string> ResumeDownloadIds;
        private List<AirControl> airControls;

        public static event EventHandler CloseBrowserInstance;
        public static event EventHandler DisplayWebView;

        private List<ProductViewModel> UnlockedProducts;
        private Dictionary<CourseToc, List<string>> ParentAndChild;
        /// <summary>
        /// Static like activeLaunchedProductID, so all instances share one course ID.
        /// </summary>
        private static string courseId;
        bool courseLocked = false;
        private List<TreeViewItem> treeviewItems = new List<TreeViewItem>();
        string assessmentStatus = string.Empty;
        static DateTime objStartDateTime;
        CustomMessageBox messageBox;

        private PDFTronView PdfTronView { get; set; }
        private MReadBrowserControl ltct_mreadControl;
        private WebBrowserControl ltct_webBrowserControl;
        private VideoControl ltct_videoPlayer;

        /// <summary>
        /// Write-only; assigning it just replaces the text of courseProgressTxtBlock.
        /// </summary>
        private string CourseProgressMessage
        {
            set { courseProgressTxtBlock.Text = value; }
        }

        /// <summary>
        /// Hosts the shelf's reader, browser, video and PDF viewers in this view, each under its overlay.
        /// </summary>
        private void InitializeBrowserControls(MReadBrowserControl mRead, WebBrowserControl web, PDFTronView pdfTronView)
        {
            // Passes the ltct_videoPlayer field rather than a parameter, so the video player
            // hosted is whatever that field holds at call time.
            SetAirHack(mRead, web, ltct_videoPlayer, pdfTronView);
        }

        public CourseTocView()
        {
            InitializeComponent();
            // The collections are created here before any handler is attached, so event callbacks
            // never find them null.
            mapper = new List<Tuple<string, int, object>>();
            ResumeDownloadIds = new List<string>();
            airControls = new List<AirControl>();
            ParentAndChild = new Dictionary<CourseToc, List<string>>();
            // These are static events and singletons, so each new instance of the view adds its
            // own handlers to them.
            ProductViewModel.Download_Completed += ProductViewModel_Download_Completed;
            ProductViewModel.Download_Error += ProductViewModel_Download_Error;
            ArchiveVM.Instance.Archive_Completed += ArchiveVM_Archive_Completed;
            MainView.CancelAllTocDownloads += MainView_CancelAllTocDownloads;
            ProductsViewModel.ProductLink += ProductsViewModel_ProductLink;
            ProductsViewModel.ProductLaunching += ProductsViewModel_ProductLaunching;
            ProductsViewModel.SendInitializeTinCan += ProductsViewModel_SendInitializeTinCan;
            CallbackObjectForJs.BackToCourseToc += OnBackToCourseToc;
            ProductsViewModel.Instance.NavigateToDOCEvent += ProductsViewModel_NavigateToDOCEvent;
            SizeChanged += CourseTocView_SizeChanged;

            ServiceManager.Instance.OnAssessmentV2FeedbackResponseReceived += OnAssessmentV2FeedbackResponseReceived;
            #region Sidetabs
            // One message box is built per view and reused, with its title and button texts set
            // once from localized strings.
            messageBox = new CustomMessageBox();

            messageBox.MessageBoxTitle = CommonUtil.GetActualText("CONTENT_LOCKED_TEXT");
            messageBox.LeftButtonText = CommonUtil.GetActualText("ALERT_PREVIOUS_CONTENT_TEXT");
            messageBox.RightButtonText = CommonUtil.GetActualText("ALERT_NEXT_CONTENT_TEXT");


            messageBox.OnNextButtonClick += MessageBox_OnNextButtonClick;
            messageBox.OnPreviousButtonClick += MessageBox_OnPreviousButtonClick;
            messageBox.Closing += MessageBox_Closing;
            #endregion
            alertDownload.Text = CommonUtil.GetActualText("ALERT_DIALOGS_DOWNLOAD_CONTENT");
            ReviewBtn.Content = CommonUtil.GetActualText("ASSESSMENT_REVIEW_BUTTON_TEXT");
            backBtn.ToolTip = CommonUtil.GetActualText("BACK_TO_LIBRARY_TOOLTIP");
            tocTxtBlock.Text = CommonUtil.GetActualText("COURSE_TABLE_OF_CONTENTS_LABEL");
            LaunchExtProd.Content = CommonUtil.GetActualText("COURSE_TOC_VIEW_CONTENT_TEXT");
            downloadPopUp.Text = CommonUtil.GetActualText("DOWNLOADING_TEXT");
            launchExtTxtBlock.Text = CommonUtil.GetActualText("LAUNCH_EXTERNAL_TEXT");
            DownloadAll.Text = CommonUtil.GetActualText("TOC_DOWNLOAD_ALL");
            DownloadAll.ToolTip = CommonUtil.GetActualText("TOC_DOWNLOAD_ALL");
            Expander.Text = CommonUtil.GetActualText("TOC_EXPAND");
            Expander.ToolTip = CommonUtil.GetActualText("TOC_EXPAND");
        }

        /// <summary>
        /// Handles the request from the embedded browser to leave the content: "close" returns to the course information,
        /// "viewanswer" closes the browser and opens the review of the graded assessment
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBackToCourseToc(object sender, EventArgs e)
        {
            // Invoke is synchronous, so the browser's callback thread waits until this block
            // finishes on the UI thread.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Assumes e is a CustomDataEventArgs with non-null Data; any other argument makes
                // this line throw.
                string action = (e as CustomDataEventArgs).Data;
                // Lowercasing makes the match case-insensitive, so "Close" and "CLOSE" both take
                // the close path; any other action does nothing.
                action = action.ToLower();
                if (action.Equals("close"))
                {
                    // Reuses the course-info click handler with null arguments to return to the
                    // course information.
                    CourseInfo_Image_MouseDown(null, null);
                    return;
                }
                if (action.Equals("viewanswer"))
                {
                    // Raised with a null sender; the null-conditional skips it when nobody has
                    // subscribed.
                    CloseBrowserInstance?.Invoke(null, EventArgs.Empty);
                    // Blocks the UI thread for one second after asking the browser to close and
                    // before the review opens.
                    Thread.Sleep(1000);
                    // The status is set before OnReviewButtonClick runs, so the review opens as a
                    // graded assessment.
                    assessmentStatus = "graded";
                    OnReviewButtonClick(null, null);
                }
            }));
        }

        /// <summary>
        /// This event receives the response received from a service request.  This event is only applicable for Assessment V2 viewer, there is no request made for Assessment V1 viewer
        /// In case of success, unlocks the page and displays the feedback.  Note that since this event is not specific for requests made from Course TOC, this event first checks if the view is Open, if not, return
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAssessmentV2FeedbackResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            // The response event is shared by all callers, so responses that arrive while the
            // table of contents is closed are ignored.
            if (Config.IsCourseTocOpen)
            {
                try
                {
                    // The response is dynamic, so each member access below is resolved at run
                    // time.
                    dynamic data = e.Response;
                    if (data != null)
                    {
                        // Compares with the string "200", so a numeric code value does not match
                        // this branch.
                        if (data.code == "200")
                        {
                            HandleCase200_AssessmentV2Feedback(data);
                        }
                        else if (data.errorCode != null && data.errorCode == "2")
                        {
                            // Relies on ReviewBtn.Tag holding the ProductViewModel of the
                            // assessment; otherwise product is null and the next line throws into
                            // the catch below.
                            ProductViewModel product = ReviewBtn.Tag as ProductViewModel;
                            AssessmentManager.AssessmentId = product.ProductServerPath;
                            // After storing the server path as the current assessment ID, asks the
                            // service to save the assessment order for the logged-in user.
                            ServiceManager.Instance.SaveAssessmentOrderForUser(LoginVM.Instance.Token, product.ProductServerPath, LoginVM.Instance.UserName);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Any exception in the block, including a run-time binding failure on the
                    // dynamic response, is only logged, and the view stays as it was.
                    HandleException.ExceptionLogging(Config.LogFile, "CourseTocView :: OnAssessmentV2FeedbackResponseReceived() " + exception.Message, exception.StackTrace, Config.WriteLog);
                }
            }
        }
    }
}
