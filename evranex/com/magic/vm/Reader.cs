/*
 * Keeps a locally installed reader package up to date: it reads the installed version from
 * version.xml, asks the service for the latest build, and downloads and extracts a reader.zip when
 * needed. Control moves through callbacks, running Update or ForceUnzip, then CheckForUpdate,
 * ProcessResponse, an optional confirmation, StartDownload, DownloadCompleted, Unzip and
 * StartUnzipping. An MD5 mismatch after extraction can send the flow back to CheckForUpdate. Every
 * path that ends is meant to finish in OnUpdateComplete, which hides the popup and raises
 * ReaderUpdateProcessComplete. Popup and progress state live in the shared PopupViewModel and
 * MainViewModel singletons.
 */
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.magic.vo.backgroundTasks;
using evranex.com.utils;
using System;
using System.Threading;
using System.Windows.Threading;
using System.Xml;
using model.com.magic.model;
using System.IO;
using Ionic.Zip;
using System.Windows;
using MvvmFoundation.Wpf;
using evranex.com.magic.vo;

namespace evranex.com.magic.vm
{
    public class Reader
    {
        public event EventHandler ReaderUpdateProcessComplete;
        /// <summary>
        /// One download client per reader; its event handlers are attached in StartDownload and
        /// detached again once a download finishes or fails to start.
        /// </summary>
        readonly DownloadFileAsyncExtended _objDownloadClient = new DownloadFileAsyncExtended();

        public string Name { get; private set; }
        public string Version { get; private set; }
        public string MD5CheckSum { get; private set; }
        public string LocalRootPath { get; private set; }
        public string ServerPath { get; private set; }
        private readonly string _strLocalRootContainer;
        /// <summary>
        /// Static, so every Reader writes to the same progress bar on the popup singleton.
        /// </summary>
        public static int ReaderDownloadPercentage { get { return PopupViewModel.Instance.ProgressBarValue; } set { PopupViewModel.Instance.ProgressBarValue = value; } }

        public static event EventHandler ConfirmReaderDownload;
        public static event EventHandler Focusmanagerreader;

        public Reader()
        {

        }

        public Reader(string strReaderName, string strReaderLocalRootPath)
        {
            Name = strReaderName;
            LocalRootPath = strReaderLocalRootPath;
            // Removes every occurrence of the lowercased name, case-sensitively, to get the parent
            // folder; for example "C:\readers\sapphire" with Name "Sapphire" gives "C:\readers\".
            // The zip is stored there and extracted there.
            _strLocalRootContainer = LocalRootPath.Replace(Name.ToLower(), "");
        }

        public void Update()
        {
            MainViewModel.Instance.PopupManager.PopupMessage = CommonUtil.GetActualText("READER_VERSION_CHECKING_MSG");
            MainViewModel.Instance.PopupManager.DisplayMessagePopup = true;
            MainViewModel.Instance.PopupManager.ShowAnimation = true;
            Focusmanagerreader?.Invoke(null, EventArgs.Empty);
            StreamReader streamReader = null;
            try
            {
                // Three cases follow: an installed reader is checked against the server; with no
                // install and no zip, version "0" makes the server offer a full download; a
                // leftover zip is extracted first and checked afterwards.
                var strVersionXMLPath = LocalRootPath + "\\version.xml";

                if (File.Exists(strVersionXMLPath))
                {
                    Version = ReadVersionInfoFromXML();
                    // Check for update
                    CheckForUpdate();
                }
                else if (!File.Exists(_strLocalRootContainer + "\\reader.zip"))
                {
                    Version = "0";
                    CheckForUpdate();
                }
                else
                {
                    Unzip(true);
                }
            }
            catch (Exception ex)
            {
                OnUpdateComplete();

                HandleException.ExceptionLogging(Config.LogFile, "Update() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            finally
            {
                streamReader?.Dispose();
            }
        }

        public void ReaderDownloadConfirmed()
        {
            Download();
        }

        public void ReaderDownloadDenied()
        {
            OnUpdateComplete();
        }

        public void ForceUnzip()
        {
            Unzip(false);
        }

        /*It will confirm the version */
        public void ConfirmVersion()
        {
            try
            {
                // Refreshes both Version and, as a side effect of the reader, MD5CheckSum from
                // disk; failures are only logged, and Version keeps its previous value.
                Version = ReadVersionInfoFromXML();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "Reader :: ConfirmVersion() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        public string ReadVersionInfoFromXML()
        {
            // Returned unchanged when the file is missing or has no version element, which the
            // rest of the class treats as "nothing installed".
            var strVersion = "0";
            var strVersionXMLPath = LocalRootPath + "\\version.xml";
            if (File.Exists(strVersionXMLPath))
            {
                var textReader = new XmlTextReader(strVersionXMLPath) { WhitespaceHandling = WhitespaceHandling.None, XmlResolver = null };
                // Read the root Node 
                textReader.Read();
                while (!textReader.EOF)
                {
                    if (!textReader.IsStartElement())
                        break;
                    textReader.Read();
                    // Walks the root's child elements; ReadElementString consumes each whole
                    // element, so the loop stops at the root's end tag, and the outer
                    // IsStartElement check then breaks out.
                    while (textReader.NodeType == XmlNodeType.Element && textReader.NodeType != XmlNodeType.EndElement)
                    {
                        var strElementName = textReader.Name;
                        var strElementValue = textReader.ReadElementString(strElementName);
                        // Names are matched after trimming and lowercasing, so "Version" and "MD5"
                        // also match; if an element repeats, the last value wins.
                        switch (strElementName.Trim().ToLower())
                        {
                            case "version":
                                strVersion = strElementValue;
                                break;
                            case "md5":
                                MD5CheckSum = strElementValue;
                                break;
                        }
                    }
                }
                textReader.Close();
            }
            return strVersion;
        }

        private void CheckForUpdate()
        {
            if (!Network.IsAvailable)
            {
                OnUpdateComplete();
                return;
            }

            // The service replies asynchronously, so the flow continues in ProcessResponse rather
            // than after this call.
            Action<dynamic> getReaderUpdateResponse = delegate (dynamic dynObj)
            {
                ProcessResponse(dynObj);
            };
            ServiceManager.Instance.DownloadLatestReader(Name, Version, getReaderUpdateResponse);
        }

        private void ProcessResponse(dynamic dynObj)
        {
            int intCode = 0;

            try
            {
                dynObj = dynObj["downloadServiceResponse"];
                // A missing or non-numeric code leaves intCode at 0, which matches no case below.
                int.TryParse(dynObj.code.ToString(), out intCode);
                // Only 200 and the listed error codes move the flow on; any other code raises no
                // completion event.
                switch (intCode)
                {
                    case 200:
                        OnReaderUpdateResponseSuccess(dynObj);
                        break;
                    case 500:
                    case 6001:
                    case 6002:
                    case 6003:
                    case 6004:
                        OnUpdateComplete();
                        break;
                }
            }
            catch (Exception ex)
            {
                OnUpdateComplete();
                HandleException.ExceptionLogging(Config.LogFile, "Reader :: ProcessResponse() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void OnReaderUpdateResponseSuccess(dynamic dynObj)
        {
            try
            {
                string strIsDownloadable = dynObj.isDownloadable.ToString();
                ServerPath = dynObj.readerPath.ToString();

                // The flag is compared case-insensitively, so "true" and "True" both start the
                // download path.
                if (strIsDownloadable.ToUpper() == "TRUE")
                {
                    EventHandler handler = ConfirmReaderDownload;
                    // With no reader installed yet (version "0") the download starts without asking.
                    if (Version == "0")
                    {
                        Download();
                    }
                    else if (handler != null)
                    {
                        handler(this, new EventArgs());
                    }
                    else
                    {
                        // With no listener yet for the confirmation request, this polls once a
                        // second until one subscribes (see ObjDispatcherTimer_Tick).
                        var objDispatcherTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 1) };
                        objDispatcherTimer.Tick += new EventHandler(ObjDispatcherTimer_Tick);
                        objDispatcherTimer.Start();
                    }
                }
                else
                {
                    OnUpdateComplete();
                }
            }
            catch (Exception ex)
            {
                OnUpdateComplete();
                HandleException.ExceptionLogging(Config.LogFile, "Reader :: OnReaderUpdateResponseSuccess() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void ObjDispatcherTimer_Tick(object sender, EventArgs e)
        {
            var objDT = (DispatcherTimer)sender;
            // The timer is stopped first and restarted only if there is still no listener, so the
            // confirmation request is raised exactly once; the listener is expected to continue
            // through ReaderDownloadConfirmed or ReaderDownloadDenied.
            objDT.Stop();
            EventHandler handler = ConfirmReaderDownload;
            if (handler != null)
            {
                objDT.Tick -= new EventHandler(ObjDispatcherTimer_Tick);
                handler(this, new EventArgs());
            }
            else
            {
                objDT.Start();
            }
        }

        private void OnUpdateComplete()
        {
            EventHandler handler = ReaderUpdateProcessComplete;
            if (handler != null)
            {
                // The popup is hidden only when someone listens; with no subscriber this method
                // does nothing at all.
                MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;
                handler(this, new EventArgs());
            }
        }

        private void Download()
        {
            if (!Network.IsAvailable)
            {
                OnUpdateComplete();
                return;
            }

            StartDownload(false);
        }

        private void StartDownload(bool bResume)
        {
            MainViewModel.Instance.PopupManager.PopupMessage = CommonUtil.GetActualText("READER_DOWNLOADING_MSG");
            PopupViewModel.Instance.DisplayMessagePopup = true;
            PopupViewModel.Instance.ShowAnimation = false;
            PopupViewModel.Instance.ProgressBarVisibility = true;
            try
            {
                // Handlers are added on each start, and that balance depends on the removals in
                // DownloadCompleted and in the catch below.
                _objDownloadClient.DownloadProgressChanged += DownloadProgressChanged;
                _objDownloadClient.DownloadCompleted += DownloadCompleted;
                _objDownloadClient.ProgressUpdateFrequency = DownloadFileAsyncExtended.UpdateFrequency.AtEveryBytesRead;

                // The archive goes into the parent folder, the same place Update and Unzip look
                // for it.
                string strDestination = _strLocalRootContainer + "\\reader.zip";
                DownloadParams downloadParams = new DownloadParams { Uri = new Uri(ServerPath), Path = strDestination, ExtraInfo = Name };
                _objDownloadClient.DowloadFileAsync(ServerPath, strDestination, downloadParams, bResume);
            }
            catch (Exception ex)
            {
                _objDownloadClient.DownloadProgressChanged -= DownloadProgressChanged;
                _objDownloadClient.DownloadCompleted -= DownloadCompleted;
                OnUpdateComplete();
                HandleException.ExceptionLogging(Config.LogFile, "Reader :: StartDownload() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void DownloadProgressChanged(object sender, FileDownloadProgressChangedEventArgs e)
        {
            try
            {
                // The totals are stored on the token so that DownloadCompleted can tell a full
                // download from a partial one.
                DownloadParams objParam = (DownloadParams)e.UserToken;

                objParam.TotalByte = e.TotalBytesToReceive;
                objParam.ReceivedByte = e.BytesReceived;

                // For 5,242,880 of 10,485,760 bytes this gives 50; flooring means 100 shows only
                // once every byte has arrived. A zero total yields NaN or infinity, Convert
                // throws, and the catch logs it.
                ReaderDownloadPercentage = Convert.ToInt32(Math.Floor((objParam.ReceivedByte / (double)objParam.TotalByte) * 100));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "Reader :: DownloadProgressChanged() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void DownloadCompleted(object sender, FileDownloadCompletedEventArgs e)
        {
            DownloadParams objParam = (DownloadParams)e.UserToken;
            try
            {
                Thread.Sleep(100);
                // Detaching here stops the next StartDownload from attaching a second copy of each
                // handler.
                _objDownloadClient.DownloadProgressChanged -= DownloadProgressChanged;
                _objDownloadClient.DownloadCompleted -= DownloadCompleted;


                // A download is treated as successful only if the last progress report had all
                // bytes and a known, non-zero size.
                if (objParam.ReceivedByte == objParam.TotalByte && objParam.TotalByte != 0)
                {
                    Unzip(false);
                }
                else
                {
                    if (!Network.IsAvailable)
                    {
                        // An incomplete download while offline is reported on the login screen
                        // before the flow ends.
                        LoginVM.Instance.LogInErrorVisibililty = true;
                        LoginVM.Instance.LogInErrorMsg = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                    }
                    OnUpdateComplete();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "Reader :: DownloadCompleted() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void Unzip(bool bCheckForUpdateAfterUnzip)
        {
            PopupViewModel.Instance.ProgressBarVisibility = false;
            PopupViewModel.Instance.ShowAnimation = true;
            PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("READER_UNZIPPING_MSG");

            PopupViewModel.Instance.DisplayMessagePopup = true;

            // Dispatcher.Invoke runs the focus event on the UI thread and waits for it to finish.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                Focusmanagerreader?.Invoke(null, EventArgs.Empty);
            }));
            string strZipPath = _strLocalRootContainer + "\\reader.zip";
            var objZipFile = new FileInfo(strZipPath);
            // If the zip is missing, nothing further happens and no completion event is raised.
            if (objZipFile.Exists)
            {
                try
                {
                    bool bIsValidZip = ZipFile.CheckZip(strZipPath);
                    if (bIsValidZip)
                    {
                        // The old install is removed only after the archive passes CheckZip, so a
                        // corrupt download leaves the current reader in place.
                        if (Directory.Exists(LocalRootPath))
                        {
                            Directory.Delete(LocalRootPath, true);
                        }

                        UnzipTaskVO objData = new UnzipTaskVO
                        {
                            ZipFilePath = strZipPath,
                            UnzipPath = _strLocalRootContainer,
                            DeleteZipAfterExtraction = false
                        };

                        StartUnzipping(objData, bCheckForUpdateAfterUnzip);
                    }
                    else
                    {
                        OnUpdateComplete();
                    }
                }
                catch (Exception ex)
                {
                    OnUpdateComplete();
                    HandleException.ExceptionLogging(Config.LogFile, "Reader :: Unzip() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }
        }

        private void StartUnzipping(UnzipTaskVO objData, bool bCheckForUpdateAfterUnzip)
        {
            var strMD5 = string.Empty;
            Unzip objUnzip = new Unzip();
            // The callback runs after extraction and decides whether the flow ends here or loops
            // back to the server check.
            objUnzip.StartTask(objData, () =>
            {
                var strVersionXMLPath = LocalRootPath + "\\version.xml";
                if (File.Exists(strVersionXMLPath))
                {
                    Version = ReadVersionInfoFromXML();
                    // For a reader named "sapphire" (trimmed, any case) only its web subfolder is
                    // hashed; other readers hash their whole folder. The result is compared with
                    // the md5 value from version.xml.
                    strMD5 = Name.Trim().ToLower().Equals("sapphire") ? CommonUtil.CalculateMd5ForFolder(LocalRootPath + "\\web") : CommonUtil.CalculateMd5ForFolder(LocalRootPath);
                }
                // A missing version.xml leaves strMD5 empty, which counts as a mismatch just like
                // a hash that differs.
                if (string.IsNullOrEmpty(strMD5) || !strMD5.Equals(MD5CheckSum))
                {
                    if (!Name.Equals("Classic")) /*Stop Recursive Call for Classic Folder*/
                    {
                        // A blank version becomes "0.1" rather than "0", so the next offer asks
                        // for confirmation instead of downloading straight away. The name test is
                        // case-sensitive.
                        Version = !string.IsNullOrEmpty(Version) ? Version : "0.1";
                        bCheckForUpdateAfterUnzip = true;
                    }
                }
                if (bCheckForUpdateAfterUnzip)
                {
                    CheckForUpdate();
                }
                else
                {
                    OnUpdateComplete();
                }
            });
        }
    }
}
