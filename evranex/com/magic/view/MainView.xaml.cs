/*
 * Serves as the code-behind of the application's main window and coordinates start-up, popup
 * focus, network loss and a staged shutdown. The constructor loads config and tenant info, shows a
 * splash screen and subscribes to static events from view models and to network changes.
 * Window_Loaded binds the popup and progress controls to view models, closes the splash, and keeps
 * the window topmost for about one second. Closing is staged: OnApplicationExiting may cancel the
 * close to check for processes holding resources, to force-save book data, or to cancel downloads.
 * The completion handlers then count finished tasks in _iTasksCompletedCount against _iTotalTasks,
 * update the close-progress window, and call TaskComplete, which schedules shutdown once data is
 * saved and no download is running.
 */
using CefSharp;
using CefSharp.WinForms;
using evranex.com.magic.config;
using evranex.com.magic.converter;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.magic.vm.externalComponents;
using evranex.com.utils;
using model.com.magic.model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xaml;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragDrop = System.Windows.DragDrop;
using DragDropEffects = System.Windows.DragDropEffects;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MessageBoxManager = System.Windows.Forms.MessageBoxManager;
using System.Data;
using System.Threading;
namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        #region Properties
        /// <summary>
        /// Win32 message number for WM_SIZE; WndProc compares incoming messages against it to react
        /// when the window is resized or minimized.
        /// </summary>
        private const int WM_SIZE = 0x0005;

        /// <summary>
        /// Holds the Reader that raised ConfirmReaderDownload, so the later timer tick can call its
        /// confirm or deny method from the Yes/No prompt.
        /// </summary>
        private Reader _objReader;
        private ProductsViewModel _objProductsVM;
        private SplashScreen _objSplashScreen;

        /// <summary>
        /// Starts true so a close that never forces a save does not wait on it;
        /// OnApplicationExiting sets it false when it starts a forced save, and the saved event
        /// sets it back to true.
        /// </summary>
        private bool _bProductDataSessionSaved = true;

        /// <summary>
        /// The close screen and the two counters track shutdown progress: _iTotalTasks rises once
        /// per cleanup task started (forced save, download cancel), and _iTasksCompletedCount rises
        /// once per completion event.
        /// </summary>
        private AppCloseProgress _objCloseScreen;
        private int _iTasksCompletedCount;
        private int _iTotalTasks;

        /// <summary>
        /// Static, so listeners need no reference to the window; CheckInternetStatus raises it with
        /// a null sender from a worker thread.
        /// </summary>
        public static event EventHandler CancelAllTocDownloads;

        #endregion

        public MainView()
        {
            try
            {
                // Runs before InitializeComponent, so config values and the company-screen
                // visibility are already set when the XAML elements are created.
                Config.InitializeValuesFromJson();
                DecideCompanyNameVisibility();
                InitializeComponent();
                if (Config.DefaultStyleEnabled)
                {
                    this.Style = (Style)FindResource(typeof(Window));
                }
               
                // The splash cannot be closed until Window_Loaded calls AllowClosing(true) and
                // closes it.
                _objSplashScreen = new SplashScreen();
                _objSplashScreen.AllowClosing(false);
                _objSplashScreen.ShowWindow();

                // Five of these handlers only move keyboard focus to the popup message; the rest
                // show overlays or react to network changes.
                SyncVM.FocusControlevent += SyncVM_focusControlevent;
                LoginVM.Focusmanagaerlogin += LoginVM_Focusmanagaerlogin;
                Reader.Focusmanagerreader += Reader_focusmanagerreader;
                AppUpgrade.appupgradefocus += AppUpgrade_appupgradefocus;
                NucleiBundleVM.Instance.UpdateLayOut += Instance_UpdateLayOut;
                NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
                NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
                LoginVM.Instance.AutoAssignRedirection += LoginVM_AutoAssignRedirection;
                evranex.com.magic.view.AutoAssign.AutoAssignView.OnBackGroundReset += AutoAssignView_OnBackGroundReset;
                RedeemCodeVM.OpenJoinClassSuccessfulPopup += OnOpenJoinClassSuccessfulPopup;
                SyncVM.CloseJoinClassPopup += OnCloseJoinClassPopup;

            }
            catch (FileNotFoundException ex)
            {
                // Each failure is logged and not rethrown, so construction continues and the
                // window is returned even if a step failed.
                HandleException.ExceptionLogging(Config.LogFile, "MainView ==> MainView() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            catch (StackOverflowException ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "MainView ==> MainView() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                HandleException.ExceptionLogging(Config.LogFile, "MainView ==> MainView() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void OnCloseJoinClassPopup(object sender, EventArgs e)
        {
            if (joinClassSuccessPopup.IsVisible)
            {
                joinClassSuccessPopup.Visibility = Visibility.Collapsed;
            }
        }

        private void OnOpenJoinClassSuccessfulPopup(object sender, EventArgs e)
        {
            // The event args are cast to CustomDataEventArgs, and their Data string becomes the
            // class text shown in the popup.
            string data = (e as CustomDataEventArgs).Data;
            joinClassSuccessPopup.Visibility = Visibility.Visible;
            joinClassSuccessPopup.classText.Text = data;
        }

        private void AutoAssignView_OnBackGroundReset(object sender, EventArgs e)
        {
            // Undoes the gray, 0.9-opacity backdrop that LoginVM_AutoAssignRedirection sets.
            autoAssignGrid.Background = null;
            autoAssignGrid.Opacity = 1;
        }

        private void LoginVM_AutoAssignRedirection(object sender, EventArgs e)
        {
            // The AutoAssignData arrives as the sender, not in the event args.
            var autoAssignData = sender as AutoAssignData;
            autoAssignView.SetView(autoAssignData);
            autoAssignView.Visibility = Visibility.Visible;
            autoAssignGrid.Background = Brushes.Gray;
            autoAssignGrid.Opacity = 0.9;
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            CheckInternetStatus();
        }

        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            CheckInternetStatus();
        }

        /// <summary>
        /// Both network events route here. It refreshes the shared Network.IsAvailable flag, and
        /// nothing more happens when the network is up or no products are loaded.
        /// </summary>
        private void CheckInternetStatus()
        {
            Network.IsAvailable = CommonUtil.IsInternetAvailable();

            if (!Network.IsAvailable && ProductsDownloadManager.Products != null && ProductsDownloadManager.Products.Count > 0)
            {
                // Where is lazy; Any evaluates it and checks whether at least one product is still
                // downloading.
                var products = ProductsDownloadManager.Products.Where(p => p.IsDownloading);
                if (products != null && products.Any())
                {
                    // Cancelling runs on a new thread so the caller is not blocked;
                    // CancelAllDownloads(false) is used here, unlike the close path, which passes
                    // true.
                    Thread thread = new Thread(() =>
                    {
                        ProductsViewModel.Instance.CancelAllDownloads(false);
                        CancelAllTocDownloads?.Invoke(null, EventArgs.Empty);
                    });
                    thread.Start();

                    // The alert is shown without waiting for the cancel thread to finish.
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                }
            }
        }

        /// <summary>
        /// Reads the tenant info JSON. When the file exists and holds JSON that deserializes to a
        /// non-null value, it fills tenant, app ID and domain URL and hides the company screen.
        /// When the file exists but is empty, neither branch sets the visibility, so it keeps its
        /// current value.
        /// </summary>
        private void DecideCompanyNameVisibility()
        {
            if (File.Exists(Config.TenantInfo))
            {
                string json = File.ReadAllText(Config.TenantInfo);
                if (!string.IsNullOrEmpty(json))
                {
                    dynamic d = JsonConvert.DeserializeObject(json);
                    if (d != null)
                    {
                        // Property names are read exactly as they stand in the JSON, and .Value
                        // takes each token's raw value.
                        Config.Tenant = d.tenatName.Value;
                        Config.AppID = d.appId.Value;
                        string httpType = d.httpsEnabled.Value ? "https://" : "http://";
                        Config.DomainURL = string.Concat(httpType, d.tenantPrimaryDomain.Value, "/");
                        ComponentVisibilityManager.Instance.CompanyScreenVisibility = false;
                        return;
                    }
                    else
                    {
                        ComponentVisibilityManager.Instance.CompanyScreenVisibility = true;
                    }

                }
            }
            else
            {
                ComponentVisibilityManager.Instance.CompanyScreenVisibility = true;
            }
        }

        #region Events


        /// <summary>
        /// Moves keyboard focus to TxtMessage only while the message popup is displayed and the
        /// privacy policy view is hidden. Dispatcher.Invoke runs the focus call on the window's UI
        /// thread whichever thread raised the event.
        /// </summary>
        private void Instance_UpdateLayOut(object sender, EventArgs e)
        {

            if (PopupViewModel.Instance.DisplayMessagePopup && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Keyboard.Focus(TxtMessage);
                }));
            }
        }

        /// <summary>
        /// Same focus rule as Instance_UpdateLayOut, for the app-upgrade event.
        /// </summary>
        private void AppUpgrade_appupgradefocus(object sender, EventArgs e)
        {

            if (PopupViewModel.Instance.DisplayMessagePopup && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Keyboard.Focus(TxtMessage);
                }));
            }
        }

        /// <summary>
        /// Same focus rule, for the reader's focus event.
        /// </summary>
        private void Reader_focusmanagerreader(object sender, EventArgs e)
        {

            if (PopupViewModel.Instance.DisplayMessagePopup && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Keyboard.Focus(TxtMessage);
                }));
            }
        }

        /// <summary>
        /// Same focus rule, for the login view model's focus event.
        /// </summary>
        private void LoginVM_Focusmanagaerlogin(object sender, EventArgs e)
        {

            if (PopupViewModel.Instance.DisplayMessagePopup && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Keyboard.Focus(TxtMessage);
                }));
            }
        }

        /// <summary>
        /// Same focus rule, for the sync view model's focus event.
        /// </summary>
        private void SyncVM_focusControlevent(object sender, EventArgs e)
        {
            if (PopupViewModel.Instance.DisplayMessagePopup && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Keyboard.Focus(TxtMessage);
                }));
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Topmost brings the window in front of others at start-up; ObjTimer_Tick clears it
            // about one second later so it behaves normally afterwards.
            Topmost = true;
            Title = Config.ApplicationName;
            // Must be assigned before SetEvents, which subscribes to this view model's
            // ProductsDownloadCancelled event.
            _objProductsVM = MainViewModel.Instance.ProductsVM;
           
            SetEvents();

            // AllowClosing(true) comes first because the constructor locked the splash against
            // closing.
            _objSplashScreen.AllowClosing(true);
            _objSplashScreen.Close();
            _objSplashScreen = null;
            // Visibility bindings use BoolToVisibilityConverter to map the view models' boolean
            // properties to Visibility.
            MessagePopUp.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("DisplayMessagePopup", new BoolToVisibilityConverter(), MainViewModel.Instance.PopupManager, PropertyType.OBJECT));
            TxtMessage.SetBinding(TextBlock.TextProperty, CommonUtil.GetBinding("PopupMessage", MainViewModel.Instance.PopupManager, PropertyType.OBJECT));

            GrdPssView.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("PssPopupVisibility", new BoolToVisibilityConverter(), PssViewModel.Instance, PropertyType.OBJECT));

            GrdPssxView.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("PssxPopupVisibility", new BoolToVisibilityConverter(), PssViewModel.Instance, PropertyType.OBJECT));

            pbReaderDownloadSatus.SetBinding(ProgressBar.ValueProperty, CommonUtil.GetBinding("ProgressBarValue", MainViewModel.Instance.PopupManager, PropertyType.OBJECT));
            // One-shot timer: its handler detaches and stops itself on the first tick.
            DispatcherTimer objTimer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 1),
            };
            objTimer.Tick += ObjTimer_Tick;
            objTimer.Start();
            this.Activate();

        }

        private void ObjTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer objTimer = (DispatcherTimer)sender;
            objTimer.Tick -= ObjTimer_Tick;
            objTimer.Stop();
            Topmost = false;
            Activate();
        }

        /// <summary>
        /// Called once from Window_Loaded; it wires closing, download-cancel, reader-update and
        /// popup-layout events.
        /// </summary>
        private void SetEvents()
        {
            this.Closing += OnApplicationExiting;
            this._objProductsVM.ProductsDownloadCancelled += OnProductsDownloadCancelled;
            Reader.ConfirmReaderDownload += Reader_ConfirmReaderDownload;
            PopupViewModel.Instance.UpdateLayOut += UpdateLayOut;
        }

        private void UpdateLayOut(object sender, EventArgs e)
        {
            // Invoke is synchronous, so the popup and main grid are re-laid out before the event
            // raiser continues.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                () =>
                {
                    MessagePopUp.UpdateLayout();
                    MainGrid.UpdateLayout();
                }
                ));
        }

        /// <summary>
        /// This method takes care of cancelling all the downloads which are in progress .
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnApplicationExiting(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The clock check runs only when a user is logged in (non-empty token) and products
            // exist. A tampered clock cancels the close, shows a message and logs out, leaving the
            // window open.
            if (!String.IsNullOrEmpty(LoginVM.Instance.Token) && ProductsViewModel.Instance.Products.Count > 0)
            {
                if (ClockTamper.IsClockTampered())
                {
                    e.Cancel = true;
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("LOGIN_CORRECT_CLOCK_MSG"), MessageBoxButton.OK, null);
                    LoginVM.Instance.Logout(false);
                    return;
                }
                // Last-used time is stored in invariant culture as "MM-dd-yyyy HH:mm:ss", so the
                // stored text does not depend on the user's locale.
                string currentDate = DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                DatabaseManager.Instance.UpdateLastAppUsedTime(currentDate);
            }

            // While the flag is set, every close is cancelled and the process check runs first.
            // The result handler either shuts down or shows a message, and it clears the flag only
            // when no such process is found.
            if (_objProductsVM.CheckForProblematicProcesses)
            {
                e.Cancel = true;
                _objProductsVM.BookReader.ProblematicProcessesDataReceived += OnProblematicProcessesDataReceived;
                //Check if there are any processes which are using application resources.
                _objProductsVM.GetProblematicProcesses();
                return;
            }

            // Hides the window and prepares the progress screen without showing it yet. The
            // handler then unsubscribes itself so a later Shutdown does not run this sequence
            // again.
            this.Hide();
            _objCloseScreen = new AppCloseProgress();
            _objCloseScreen.AllowClosing(false);
            this.Closing -= OnApplicationExiting;

            // A forced save counts as one task; _bProductDataSessionSaved stays false until
            // BookReader_DataForcefullySavedEvent arrives.
            if (_objProductsVM.AllowDataSavingForcefully)
            {
                _bProductDataSessionSaved = false;
                e.Cancel = true;
                ++_iTotalTasks;
                _objProductsVM.BookReader.DataForcefullySavedEvent += BookReader_DataForcefullySavedEvent;
                _objProductsVM.ForcefullySaveBookData();
            }

            // A download cancel counts as one task; its completion arrives through
            // OnProductsDownloadCancelled.
            if (_objProductsVM.IsAnyDownloadInProgress)
            {
                e.Cancel = true;
                ++_iTotalTasks;
                _objProductsVM.CancelAllDownloads(true);
            }

            // Reaching here with Cancel set means at least one cleanup task is pending, so
            // progress is shown; otherwise the application shuts down at once.
            if (e.Cancel)
            {
                _objCloseScreen.ShowWindow();
            }
            else
            {
                Application.Current.Shutdown();
            }
        }
        private void OnProblematicProcessesDataReceived(object sender, ProblematicProcessesEventArgs e)
        {
            // Unsubscribes first so each close attempt handles the result only once.
            _objProductsVM.BookReader.ProblematicProcessesDataReceived -= OnProblematicProcessesDataReceived;

            List<string> problematicProcessNames = e.ProblematicProcessNames;

            // An empty list means nothing holds the application's resources.
            if (problematicProcessNames.Count == 0)
            {
                //No problematic processes exist.
                //1) Stop checking until the application restarts 2) then close the application.
                _objProductsVM.CheckForProblematicProcesses = false;
                Application.Current.Shutdown();
            }
            else
            {
                //Some proceses are locking the application and its resources.
                //Show a message indicating that while the problematic apps are open, the application will not function correctly .
                MainViewModel.Instance.ShowProductResourcesLockedMessage(problematicProcessNames);
            }
        }
        /// <summary>
        /// Marks the session saved and advances progress only if saving was actually required. It
        /// always calls TaskComplete, which exits only if no download is still running.
        /// </summary>
        private void BookReader_DataForcefullySavedEvent(object sender, DataSavedForceFullyEventArgs e)
        {
            this._bProductDataSessionSaved = true;
            if (e.DataSavingWasRequired && _iTotalTasks > 0)
            {
                this._iTasksCompletedCount += 1;
                // Percent of finished tasks: with two tasks, the first completion gives 1 / 2 ×
                // 100 = 50.
                int iPercent = Convert.ToInt32(((Convert.ToDouble(this._iTasksCompletedCount) / this._iTotalTasks) * 100));
                this._objCloseScreen.UpdateProgressbar(iPercent);
            }
            TaskComplete();
        }

        /// <summary>
        /// Ignores the event when no close task was counted, so only a close in progress moves the
        /// progress bar.
        /// </summary>
        private void OnProductsDownloadCancelled(object sender, EventArgs e)
        {
            if (_iTotalTasks > 0)
            {
                _iTasksCompletedCount += 1;
                int iPercent = Convert.ToInt32(((Convert.ToDouble(_iTasksCompletedCount) / _iTotalTasks) * 100));
                // The new thread immediately invokes onto the window's dispatcher, so the progress
                // update and TaskComplete run on the UI thread.
                new Thread(delegate ()
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        _objCloseScreen.UpdateProgressbar(iPercent);
                        TaskComplete();
                    }));
                }).Start();
            }
        }

        /// <summary>
        /// Exits only when both the save and the download cancel are done; otherwise the other
        /// completion handler calls this again later.
        /// </summary>
        private void TaskComplete()
        {
            if (_bProductDataSessionSaved && !_objProductsVM.IsAnyDownloadInProgress)
            {
                ExitApplication();
            }
        }

        /// <summary>
        /// Delays shutdown by one second through a timer, giving the progress window time to show
        /// its final value.
        /// </summary>
        private void ExitApplication()
        {
            DispatcherTimer dispatcherTimer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 1),
            };
            dispatcherTimer.Tick += TmrAppQuit_Tick;
            dispatcherTimer.Start();
        }

        private void TmrAppQuit_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = (DispatcherTimer)sender;
            timer.Stop();
            Application.Current.Shutdown();
        }


        /// <summary>
        /// Stores the reader and defers the update prompt by one second through a timer, then
        /// brings the window forward.
        /// </summary>
        private void Reader_ConfirmReaderDownload(object sender, EventArgs e)
        {
            this._objReader = ((Reader)sender);
            DispatcherTimer objTimer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 1),
            };
            objTimer.Tick += ObjReaderUpdateConfirmationTimer_Tick;
            objTimer.Start();
            this.Activate();
        }

        /// <summary>
        /// With persistent login, the prompt waits until the filter view is loaded and the timer is
        /// restarted to retry every second. Without it, the prompt shows on the first tick. The
        /// tick is detached before prompting so the question appears only once.
        /// </summary>
        private void ObjReaderUpdateConfirmationTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer objTimer = (DispatcherTimer)sender;
                objTimer.Stop();
                if (CommonUtil._bPersistentLogIn)
                {
                    if (FiltersViewModel.Instance.FilterViewLoaded)
                    {
                        objTimer.Tick -= ObjReaderUpdateConfirmationTimer_Tick;
                        CommonUtil.SetYesNoButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"), CommonUtil.GetActualText("ALERT_NOT_NOW_BUTTON_TEXT"));
                        // Register and Unregister surround the message box so it uses the Yes/No
                        // captions set just before; Yes calls ReaderDownloadConfirmed and No calls
                        // ReaderDownloadDenied.
                        MessageBoxManager.Register();
                        Action method = new Action(() => { this._objReader.ReaderDownloadConfirmed(); });
                        Action methodcancel = new Action(() => { this._objReader.ReaderDownloadDenied(); });
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("READER_UPDATE_CONFIRMATION_MSG_TEXT"), MessageBoxButton.YesNo, method, methodcancel);
                        MessageBoxManager.Unregister();
                    }
                    else
                    {
                        objTimer.Start();
                    }
                }
                else if (!CommonUtil._bPersistentLogIn)
                {
                    objTimer.Tick -= ObjReaderUpdateConfirmationTimer_Tick;
                    CommonUtil.SetYesNoButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"), CommonUtil.GetActualText("ALERT_NOT_NOW_BUTTON_TEXT"));
                    MessageBoxManager.Register();
                    Action method = new Action(() => { this._objReader.ReaderDownloadConfirmed(); });
                    Action methodcancel = new Action(() => { this._objReader.ReaderDownloadDenied(); });
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("READER_UPDATE_CONFIRMATION_MSG_TEXT"), MessageBoxButton.YesNo, method, methodcancel);
                    MessageBoxManager.Unregister();
                }
                else
                {
                    objTimer.Start();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the stack trace is passed as an empty string.
                HandleException.ExceptionLogging(Config.LogFile, "MainView ==> objReaderUpdateConfirmationTimer_Tick() ::: " + ex.Message, string.Empty, Config.WriteLog);
            }
        }

        /// <summary>
        /// Runs on every activation of the window and does nothing when auto sync is turned off in
        /// config.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            if (!Config.AllowAutoSync)
                return;

            // Sync is considered only when the persistent-login file exists, the network is up and
            // the login view model allows login.
            if (File.Exists(Config.PersistentLogIn) && Network.IsAvailable && LoginVM.Instance.AllowLogin)
            {
                // Syncs when the last one is over 24 hours old (timer-based sync).
                SyncVM.Instance.CheckLastSync();
            }
        }

        /// <summary>
        /// Same focus move as the other focus handlers, but without the privacy-policy check.
        /// </summary>
        private void MessagePopUp_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (PopupViewModel.Instance.DisplayMessagePopup)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Keyboard.Focus(TxtMessage);
                }));
            }
        }


        #endregion


        /// <summary>
        /// The HwndSource first exists at this point, so the window-procedure hook is added here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            ((HwndSource)PresentationSource.FromVisual(this)).AddHook(WndProc);
        }

        /// <summary>
        /// Returns zero and leaves handled false, so WPF still processes every message normally.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SIZE)
            {
                // When the window is minimized while the assessment viewer is visible, and neither
                // the course TOC is open nor a notification was clicked, the assessment is opened
                // through AssessmentManager.
                if (this.WindowState == WindowState.Minimized && AssessmentManager.Instance.AssessmentViewerVisible && !Config.IsCourseTocOpen && !Config.OnNotificationClicked)
                {
                    AssessmentManager.Instance.OpenAssessment();
                }
            }
            return IntPtr.Zero;
        }

        private void joinClassSuccessPopup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue holds the popup's new IsVisible value, and the border's visibility follows
            // it.
            bool value = Convert.ToBoolean(e.NewValue);
            this.joinClassBorder.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
