/*
 * Checks the server for a newer app version and, if one is required, downloads an installer,
 * launches it and asks the app to exit. CheckForAppUpgrade sends the running Major.Minor.Build
 * version to ServiceManager, and the reply flows through ProcessResponse into
 * OnValidateAppUpgradeResponseSuccess, which schedules a one-second timer that raises
 * AppUpgradeConfirmationFromUser or OnInstallerDownloadError. Download then fetches either a zip
 * package or Setup.msi into LocalRootPath, and DownloadCompleted routes to OnUpdateComplete, Unzip
 * or OnUpdateError. ServerPath and LocalRootPath are filled in by the check, so Download relies on
 * CheckForAppUpgrade and a successful response having run first. Progress and messages are shown
 * through the shared PopupViewModel and MainViewModel singletons.
 */
using model.com.magic.model;
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using evranex.com.magic.model;
using evranex.com.magic.config;
using evranex.com.magic.vo.backgroundTasks;
using evranex.com.magic.backgroundTasks;
using evranex.com.utils;
using evranex.com.magic.vo;
using System.Diagnostics;
using System.Threading;
using Ionic.Zip;
using System.Reflection;

namespace evranex.com.magic.vm
{
    public class AppUpgrade
    {

        #region Variables

        /// <summary>
        /// Defers raising the result events by one second; a new timer is created for each handled
        /// response, and the tick handlers reassign this field from the sender.
        /// </summary>
        DispatcherTimer _objTimer;
        /// <summary>
        /// One download client per instance; StartDownload attaches its two handlers and
        /// DownloadCompleted detaches them, so a later download does not receive duplicate
        /// callbacks.
        /// </summary>
        readonly DownloadFileAsyncExtended _objDownloadClient = new DownloadFileAsyncExtended();
        /// <summary>
        /// Backing field for Instance, created on first access.
        /// </summary>
        private static AppUpgrade _objInstance;

        #endregion Variables

        #region Events

        /// <summary>
        /// Raised from objTimer_Tick when the response says an update is required and a download
        /// URL is present.
        /// </summary>
        public event EventHandler AppUpgradeConfirmationFromUser;
        public event EventHandler ExitApplicationEvent;
        /// <summary>
        /// Static, raised with a null sender each time the popup content is changed.
        /// </summary>
        public static event EventHandler appupgradefocus;
        /// <summary>
        /// Raised by OnUpdateError and also by objTimerShowView_Tick when no update is required, so
        /// listeners receive it whenever the upgrade path ends without installing.
        /// </summary>
        public event EventHandler OnInstallerDownloadError;
        
        #endregion Events

        #region Properties

        /// <summary>
        /// Set to false when a check starts and to true by OnUpdateComplete or OnUpdateError.
        /// </summary>
        public bool AppUpgradeProcessCompleted { get; set; }

        public static AppUpgrade Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new AppUpgrade();
                }
                return AppUpgrade._objInstance;
            }
        }

        /// <summary>
        /// Installer URL taken from the server response; whether it contains ".zip" decides between
        /// the package and the MSI path in StartDownload.
        /// </summary>
        public string ServerPath { get; private set; }
        /// <summary>
        /// Set only by CheckForAppUpgrade to a CalvivikInstaller folder under the public Documents
        /// folder; every download, extraction and launch path is built from it.
        /// </summary>
        public string LocalRootPath { get; private set; }
        /// <summary>
        /// Proxies the splash progress bar value; DownloadProgressChanged writes whole percentages
        /// from 0 to 100.
        /// </summary>
        public int SetupDownloadPercentage
        {
            get { return PopupViewModel.Instance.SplashScreenProgressBarValue; }
            set { PopupViewModel.Instance.SplashScreenProgressBarValue = value; }
        }

        #endregion Properties

        #region Event Initiator

        /// <summary>
        /// Reads status.code from the reply; a null reply is treated as 500, and an unparsable code
        /// leaves nCode at 0, so both go to OnUpdateError, as does any exception such as a missing
        /// "status" member.
        /// </summary>
        void ProcessResponse(dynamic dynObj)
        {
            int nCode = default(int);
            try
            {
                if (dynObj != null)
                {
                    int.TryParse(dynObj["status"].code.ToString(), out nCode);
                }
                else
                {
                    nCode = 500;
                }
                if (nCode == 200)
                {
                    OnValidateAppUpgradeResponseSuccess(dynObj);
                }
                else
                {
                    OnUpdateError();
                }
            }
            catch (Exception e)
            {
                OnUpdateError();
                HandleException.ExceptionLogging(Config.LogFile, "AppUpgrade :: ProcessResponse() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        private void OnValidateAppUpgradeResponseSuccess(dynamic dynObj)
        {
            try
            {
                // When the app is flagged as old-versioned, only the upgrade message is shown and
                // a sync is started if none is running; no timer is started on this branch.
                if (MainViewModel.Instance.IsOldVersioned)
                {

                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("APP_UPGRADE_TEXT");
                    PopupViewModel.Instance.DisplayMessagePopup = true;
                    PopupViewModel.Instance.ShowAnimation = true;
                    appupgradefocus?.Invoke(null, new EventArgs());
                    if (!SyncVM.Instance.SyncFlag)
                        SyncVM.Instance.Sync();
                }

                else
                {
                    // Compared case-insensitively below, so "true", "True" and "TRUE" all request
                    // an update.
                    string value = dynObj["data"].updaterequire.ToString();

                    // Searches the whole serialized data text in lower case for "packageurl" to
                    // decide which member holds the URL; otherwise downloadurl is read.
                    if (dynObj["data"].ToString().ToLower().Contains("packageurl"))
                    {

                        ServerPath = dynObj["data"].packageUrl.ToString();
                    }
                    else
                    {

                        ServerPath = dynObj["data"].downloadurl.ToString();
                    }


                    // Both branches start the same one-second timer; only the tick handler
                    // differs, and an empty URL falls to the no-update branch even when
                    // updaterequire is true.
                    if (value.ToUpper() == "TRUE" && !string.IsNullOrEmpty(ServerPath))
                    {

                        _objTimer = new DispatcherTimer
                        {
                            Interval = new TimeSpan(0, 0, 1)
                        };
                        _objTimer.Tick += objTimer_Tick;
                        _objTimer.Start();
                    }
                    else
                    {
                        _objTimer = new DispatcherTimer
                        {
                            Interval = new TimeSpan(0, 0, 1)
                        };
                        _objTimer.Tick += objTimerShowView_Tick;
                        _objTimer.Start();
                    }
                }
            }
            catch (Exception e)
            {
                OnUpdateError();
                HandleException.ExceptionLogging(Config.LogFile, "AppUpgrade :: OnValidateAppUpgradeResponseSuccess() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }
        /// <summary>
        /// Removes its own handler and stops the timer before raising the event, so the
        /// confirmation is raised at most once per timer.
        /// </summary>
        private void objTimer_Tick(object sender, EventArgs e)
        {
            _objTimer = (DispatcherTimer)sender;
            _objTimer.Tick -= objTimer_Tick;
            _objTimer.Stop();
            EventHandler eAppUpgradeConfirmationFromUser = AppUpgradeConfirmationFromUser;
            if (eAppUpgradeConfirmationFromUser != null)
                eAppUpgradeConfirmationFromUser(this, new EventArgs());
            else
                _objTimer.Start();
        }

        /// <summary>
        /// When a listener exists, recursively deletes the local installer folder so no files from
        /// an earlier download remain, then raises OnInstallerDownloadError.
        /// </summary>
        void objTimerShowView_Tick(object sender, EventArgs e)
        {
            _objTimer = (DispatcherTimer)sender;
            _objTimer.Tick -= objTimerShowView_Tick;
            _objTimer.Stop();
            EventHandler eAppUpgradeConfirmationFromUser = OnInstallerDownloadError;
            if (eAppUpgradeConfirmationFromUser != null)
            {
                if (Directory.Exists(LocalRootPath))
                {
                    Directory.Delete(LocalRootPath, true);
                }
                eAppUpgradeConfirmationFromUser(this, new EventArgs());
            }
            else
                _objTimer.Start();
        }

        /// <summary>
        /// Runs on the UI dispatcher; bPackageDownloaded true launches Installer\installer.exe from
        /// the extracted zip, false launches Setup.msi.
        /// </summary>
        private void OnUpdateComplete(bool bPackageDownloaded = false)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {

                AppUpgradeProcessCompleted = true;
                HandleException.ExceptionLogging(Config.LogFile, "app upgrade done 0", "0", Config.WriteLog);
                PopupViewModel.Instance.DisplaySplashScreenMessagePopup = false;
                if (bPackageDownloaded)
                {
                    CommonUtil.StartWithShell(LocalRootPath + "\\Installer\\installer.exe");
                }
                else
                {
                    CommonUtil.StartWithShell(LocalRootPath + @"\Setup.msi");
                }
                // Blocks the UI thread for one second between starting the installer and raising
                // the exit event.
                Thread.Sleep(1000);

                ExitApplication();
            }));
        }

        #endregion Event Initiator

        #region Event Responder
        /// <summary>
        /// Marshals to the UI thread because it is also reached from download callbacks; a message
        /// box appears only for a non-empty message, so ProcessResponse failures end silently
        /// before OnInstallerDownloadError is raised.
        /// </summary>
        private void OnUpdateError(string strMessage = "")
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                AppUpgradeProcessCompleted = true;
                PopupViewModel.Instance.DisplaySplashScreenMessagePopup = false;
                if (!string.IsNullOrEmpty(strMessage))
                {
                    CommonUtil.ShowMessage(strMessage);
                }
                OnInstallerDownloadError?.Invoke(this, new EventArgs());
            }));
        }
        #endregion Event Responder

        #region User Methods

        /// <summary>
        /// Deletes the downloaded files recursively, then ends through the same path as an error
        /// with no message.
        /// </summary>
        public void AppUpgradeDiscarded()
        {
            if (Directory.Exists(LocalRootPath))
            {
                Directory.Delete(LocalRootPath, true);
            }
            OnUpdateError();
        }

        /// <summary>
        /// Checks connectivity first and reports the internet message instead of starting; the
        /// download always starts fresh, with no resume.
        /// </summary>
        public void Download()
        {
            if (!Network.IsAvailable)
            {
                OnUpdateError(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                return;
            }
            StartDownload(false);
        }
        private void StartDownload(bool bResume)
        {
            PopupViewModel.Instance.DisplaySplashScreenMessagePopup = true;

            MainViewModel.Instance.PopupManager.SplashScreenPopupMessage = CommonUtil.GetActualText("APP_UPGRADE_MSG_TEXT");
            PopupViewModel.Instance.SplashScreenProgressBarVisibility = true;

            MainViewModel.Instance.PopupManager.PopupMessage = CommonUtil.GetActualText("APP_UPGRADE_MSG_TEXT");
            PopupViewModel.Instance.ShowAnimation = false;
            PopupViewModel.Instance.ProgressBarVisibility = true;
            appupgradefocus?.Invoke(null, new EventArgs());
            try
            {
                _objDownloadClient.DownloadProgressChanged += DownloadProgressChanged;
                _objDownloadClient.DownloadCompleted += DownloadCompleted;
                // Progress events are requested at the client's 100 ms frequency.
                _objDownloadClient.ProgressUpdateFrequency = DownloadFileAsyncExtended.UpdateFrequency.MS_100;

                string filepath= string.Empty;

                DownloadParams _objParams = new DownloadParams();

                // Any ".zip" substring in the URL, query string included, selects the package
                // path; ExtraInfo "Package" or "Setup" later selects the branch in
                // DownloadCompleted.
                if (ServerPath.Contains(".zip"))
                {
                    filepath = LocalRootPath + "\\Installer.zip";
                    _objParams.ExtraInfo = "Package";
                }
                else
                {
                    filepath = LocalRootPath + @"\Setup.msi";
                    _objParams.ExtraInfo = "Setup";
                }


                _objParams.Uri = new Uri(ServerPath);
                _objParams.Path = filepath;
                // _objParams travels as the user token and comes back in both the progress and
                // completion events.
                _objDownloadClient.DowloadFileAsync(ServerPath, filepath, _objParams, bResume);

            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AppUpgrade :: StartDownload() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }
        /// <summary>
        /// Records the byte counts in the token for DownloadCompleted and floors the percentage,
        /// e.g. 512 of 2048 bytes gives 25.0 and 25; a total of 0 yields NaN or infinity,
        /// Convert.ToInt32 throws, and the exception is only logged.
        /// </summary>
        void DownloadProgressChanged(object sender, FileDownloadProgressChangedEventArgs e)
        {
            try
            {
                DownloadParams _objParams = (DownloadParams)e.UserToken;
                _objParams.TotalByte = e.TotalBytesToReceive;
                _objParams.ReceivedByte = e.BytesReceived;
                double dPercentage = ((double)_objParams.ReceivedByte / (double)_objParams.TotalByte) * 100;
                SetupDownloadPercentage = Convert.ToInt32(Math.Floor(dPercentage));

                // The same percentage is mirrored to Reader.ReaderDownloadPercentage.
                Reader.ReaderDownloadPercentage = Convert.ToInt32(Math.Floor(dPercentage));

            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AppUpgrade :: DownloadProgressChanged() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }
        /// <summary>
        /// Completion is judged from the last progress values stored in the token, not from the
        /// event arguments: equal, non-zero byte counts mean the file finished.
        /// </summary>
        void DownloadCompleted(object sender, FileDownloadCompletedEventArgs e)
        {
            DownloadParams _objParams = (DownloadParams)e.UserToken;
            try
            {
                System.Threading.Thread.Sleep(100);
                // Detaching here keeps the next StartDownload from attaching a second copy of each
                // handler.
                _objDownloadClient.DownloadProgressChanged -= DownloadProgressChanged;
                _objDownloadClient.DownloadCompleted -= DownloadCompleted;

                // If no progress event reported a size, TotalByte stays 0 and the result falls
                // through to the network or server error branches.
                if (_objParams.ReceivedByte == _objParams.TotalByte && _objParams.TotalByte != 0 && _objParams.ExtraInfo.Equals("Setup"))
                {
                    OnUpdateComplete();
                }
                else if (_objParams.ReceivedByte == _objParams.TotalByte && _objParams.TotalByte != 0 && _objParams.ExtraInfo.Equals("Package"))
                {
                    Unzip();
                }
                else if (!Network.IsAvailable)
                {
                    OnUpdateError(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                }
                else
                {
                    OnUpdateError("COD500: " + CommonUtil.GetActualText("ID_DEFAULT_SERVER_ERROR_MESSAGE"));
                }
            }
            catch (Exception exp)
            {
                OnUpdateError("COD500: " + CommonUtil.GetActualText("ID_DEFAULT_SERVER_ERROR_MESSAGE"));
                HandleException.ExceptionLogging(Config.LogFile, "AppUpgrade :: DownloadCompleted() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Switches the popup from the progress bar to the animation, then validates the zip with
        /// DotNetZip's CheckZip before extracting; a missing or invalid archive reports the generic
        /// COD500 error.
        /// </summary>
        private void Unzip()
        {
            PopupViewModel.Instance.ProgressBarVisibility = false;
            PopupViewModel.Instance.ShowAnimation = true;
            PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("READER_UNZIPPING_MSG");
            PopupViewModel.Instance.DisplayMessagePopup = true;
            appupgradefocus?.Invoke(null, new EventArgs());

            string outPath = LocalRootPath + "\\Installer.zip";

            FileInfo info = new FileInfo(outPath);
            if (info.Exists)
            {
                try
                {
                    if (ZipFile.CheckZip(outPath))
                    {
                        // Extracts next to the archive into LocalRootPath and keeps Installer.zip
                        // afterwards.
                        UnzipTaskVO _objUnzipVO = new UnzipTaskVO()
                        {
                            ZipFilePath = outPath,
                            UnzipPath = LocalRootPath,
                            DeleteZipAfterExtraction = false
                        };

                        Unzip _objUnzip = new evranex.com.magic.backgroundTasks.Unzip();
                        // After extraction the presence of Installer\installer.exe alone decides
                        // between launching it and reporting an error.
                        _objUnzip.StartTask(_objUnzipVO, () =>
                        {
                            if (File.Exists(LocalRootPath + "\\Installer\\installer.exe"))
                            {
                                OnUpdateComplete(true);
                            }
                            else
                            {
                                OnUpdateError("COD500: " + CommonUtil.GetActualText("ID_DEFAULT_SERVER_ERROR_MESSAGE"));
                            }
                        });
                    }
                    else
                    {
                        OnUpdateError("COD500: " + CommonUtil.GetActualText("ID_DEFAULT_SERVER_ERROR_MESSAGE"));
                    }
                }
                catch (Exception e)
                {
                    OnUpdateError("COD500: " + CommonUtil.GetActualText("ID_DEFAULT_SERVER_ERROR_MESSAGE"));
                    HandleException.ExceptionLogging(Config.LogFile, "AppUpgrade :: Unzip() " + e.Message, e.StackTrace, Config.WriteLog);
                }
            }
            else
            {
                OnUpdateError("COD500: " + CommonUtil.GetActualText("ID_DEFAULT_SERVER_ERROR_MESSAGE"));
            }
        }
        /// <summary>
        /// Clears IsOldVersioned before raising the exit event; nothing else happens when no
        /// listener is attached.
        /// </summary>
        private void ExitApplication()
        {
            EventHandler eExitApplicationEvent = ExitApplicationEvent;
            MainViewModel.Instance.IsOldVersioned = false;

            if (eExitApplicationEvent != null)
                eExitApplicationEvent(this, new EventArgs());
        }

        /// <summary>
        /// Entry point: resets the popup state and completion flag, ensures the local folder
        /// exists, and sends the version check whose reply arrives in ProcessResponse.
        /// </summary>
        public void CheckForAppUpgrade()
        {
            try
            {
                MainViewModel.Instance.PopupManager.DisplaySplashScreenMessagePopup = false;
                AppUpgradeProcessCompleted = false;
                MainViewModel.Instance.PopupManager.PopupMessage = CommonUtil.GetActualText("APP_VERSION_CHECKING_MSG");

                PopupViewModel.Instance.DisplayMessagePopup = true;
                appupgradefocus?.Invoke(null, new EventArgs());
                PopupViewModel.Instance.ShowAnimation = true;
                PopupViewModel.Instance.ProgressBarVisibility = false;
                LocalRootPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvivikInstaller";
                if (!Directory.Exists(LocalRootPath))
                {
                    Directory.CreateDirectory(LocalRootPath);
                }

                Action<dynamic> OnResponse = new Action<dynamic>((dynamic dynObj) =>
                {
                    ProcessResponse(dynObj);
                });
                Assembly verificationAssembly = Assembly.GetExecutingAssembly();
                string version = (verificationAssembly.GetName().Version.Major).ToString() + "." + (verificationAssembly.GetName().Version.Minor).ToString() + "." + (verificationAssembly.GetName().Version.Build).ToString();
                ServiceManager.Instance.ValidateLatestAppVersionFromServer(version, OnResponse);

            }
            catch (Exception exp)
            {
                // Failures here are logged only; no error event is raised, so
                // AppUpgradeProcessCompleted stays false.
                HandleException.ExceptionLogging(Config.LogFile, "AppUpgrade :: CheckForAppUpgrade() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }
        #endregion User Methods
    }
}
