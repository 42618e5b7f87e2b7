/*
 * Checks installed Nuclei bundle modules against a module list from the server, then downloads,
 * extracts and installs each module whose version differs or that is not installed yet. A 50 ms
 * DispatcherTimer waits for the reader update to finish and then requests the module info.
 * ProcessResponse drops modules whose paths resolve outside their folders and fills two lists: a
 * work queue consumed from its front, and a full list used for install, rollback and cleanup.
 * Modules are handled one at a time: version check, download into a staging folder, zip check,
 * extraction, then the next module. When the queue is empty, staged modules replace installed
 * ones, keeping "_old" backups until cleanup, and OnNucleiBundleDownloadProcessComplete resets all
 * shared state and sets the completion flag.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using System.Linq;
using Ionic.Zip;
using evranex.com.utils;
using evranex.com.magic.config;
using evranex.com.magic.vo;
using evranex.com.magic.model;
using model.com.magic.model;
using evranex.com.magic.vo.backgroundTasks;
using evranex.com.magic.backgroundTasks;
using Newtonsoft.Json;

#endregion

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Initiates checking for Nuclei Bundle updates and thereby subsequent download and installation of Nuclei bundle, if any
    /// </summary>
    public class NucleiBundleVM
    {
        #region Members

        /// <summary>
        /// Polls every 50 ms until the reader update is done. It is set to null at completion so
        /// that the next run builds a new timer and subscribes Tick again.
        /// </summary>
        private DispatcherTimer                 _objGetNucleiInfoTimer;
        /// <summary>
        /// Work queue of modules still to check or download; element 0 is always the module being
        /// handled, and entries are removed from the front as each module is finished.
        /// </summary>
        private readonly List<KeyValuePair<string, NucleiElementVO>> _lstKeyValuePair = new List<KeyValuePair<string, NucleiElementVO>>();
        /// <summary>
        /// Every module accepted from the server response. It is never consumed during a run, so
        /// the transfer, rollback and cleanup steps see all modules, not only the pending ones.
        /// </summary>
        private readonly List<KeyValuePair<string, NucleiElementVO>> _lstNucleiElement = new List<KeyValuePair<string, NucleiElementVO>>();
        /// <summary>
        /// One download client shared by all module downloads; its event handlers are attached for
        /// each download and detached when that download ends.
        /// </summary>
        private readonly DownloadFileAsyncExtended _objNucleiDownloadClient;
        /// <summary>
        /// Raised on the UI dispatcher right after the "downloading" popup is shown.
        /// </summary>
        public event EventHandler UpdateLayOut;
        
        private static NucleiBundleVM _objNucleiBundleVM;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the singleton <see cref="NucleiBundleVM"/> instance.
        /// </summary>
        /// <value>The singleton <see cref="NucleiBundleVM"/> instance.</value>
        public static NucleiBundleVM Instance
        {
            get {
                // Created lazily on the first read of Instance.
                if(_objNucleiBundleVM == null) {
                    _objNucleiBundleVM = new NucleiBundleVM();
                }
                    
                return _objNucleiBundleVM;
            }
        }

        /// <summary>
        /// completion status of Nuclei-Bundle download
        /// </summary>
        public bool NucleiBundleDownloadProcessComplete { get; set; }

        #endregion

        #region Contructor

        /// <summary>
        /// Initializes a new instance of the <see cref="NucleiBundleVM"/> class.
        /// </summary>
        public NucleiBundleVM()
        {
            _objNucleiDownloadClient = new DownloadFileAsyncExtended();
            // Stays false until a run ends, whether it succeeds, fails or is skipped.
            NucleiBundleDownloadProcessComplete = false;
        }

        #endregion

        #region Event Handlers

        #region NucleiBundle Info 

        #region GetNucleiInfoTimer_Tick

        /// <summary>
        /// Handles the <see cref="DispatcherTimer.Tick" /> event of the <see cref="_objGetNucleiInfoTimer" /> control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        void GetNucleiInfoTimer_Tick(object sender, EventArgs e)
        {
            // Until the reader update reports completion, each tick does nothing and the timer
            // keeps polling.
            if(ReaderUpdater.Instance.ReaderUpdateProcessCompleted)
            {
                // Stopping the timer and removing the handler make sure the server request is sent
                // only once per run.
                _objGetNucleiInfoTimer.Stop();
                _objGetNucleiInfoTimer.Tick -= GetNucleiInfoTimer_Tick;

                // Invoke runs the delegate synchronously on the application dispatcher, so the
                // popup is set and UpdateLayOut is raised before the server request starts.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("NUCLEI_COLLABORATION_PLAYER_IS_DOWNLOADING_MSG");
                        PopupViewModel.Instance.DisplayMessagePopup = true;
                        PopupViewModel.Instance.ShowAnimation = true;

                        if (UpdateLayOut != null)
                            UpdateLayOut(this, new EventArgs());
                    }
                ));

                // The server response arrives through this callback and is passed to
                // ProcessResponse as a dynamic JSON object.
                Action<dynamic> objCallBackNucleiUpdaterProcessResponse = new Action<dynamic>((dynOBJGetNucleiInfoResponse) =>
                {
                   ProcessResponse(dynOBJGetNucleiInfoResponse);
                });
                
                ServiceManager.Instance.GetNucleiInfoFromServer(objCallBackNucleiUpdaterProcessResponse);
            }
        }
        #endregion

        #endregion

        #region Process Response

        #region ProcessResponse
        /// <summary>
        /// Compares nuclei bundle version at client side with that at server if an update available the same is populated
        /// </summary>
        /// <param name="objDynamic">The Nuclei info response received from the server</param>
        void ProcessResponse(dynamic objDynamic)
        {
            try
            {
                // Checks the response text for "module" before reading the module array. When the
                // check fails, the queue stays empty and DownloadNucleiBundle goes straight to the
                // transfer and completion steps.
                if (objDynamic != null && objDynamic.ToString().Contains("module"))
                {

                    var lstModules = objDynamic.module;
                    foreach (var objModule in lstModules) 
                    {
                        string strModuleName = objModule.name.ToString();
                        // Server paths use "/" and are converted to "\" because they are appended
                        // to Windows-style folder paths. For example, "/x/y" becomes "\x\y".
                        string strFolderStructure = objModule.structure.ToString().Replace(@"/", @"\");

                        // Both the install folder and the staging folder of the module must lie
                        // strictly inside their base folders. With NucleiBundlePath "C:\B",
                        // structure "/x" gives "C:\B\x" and passes. Structure "" gives "C:\B" and
                        // a name of "..\z" leaves the Nuclei folder; both fail, and so does the
                        // module.
                        if (!IsPathInsideFolder(Config.NucleiBundlePath, Config.NucleiBundlePath + strFolderStructure)
                            || !IsPathInsideFolder(Config.EvraNexContent + @"\Nuclei", Config.EvraNexContent + @"\Nuclei\" + strModuleName))
                        {
                            HandleException.ExceptionLogging(Config.LogFile, "NucleiBundleVM :: ProcessResponse() module skipped, path outside bundle folder: " + strModuleName, string.Empty, Config.WriteLog);
                            continue;
                        }

                        // Version keeps the raw server value. It is compared later, as a string,
                        // with the version field of the installed version.json.
                        NucleiElementVO objNucleiElement = new  NucleiElementVO
                        {
                            Name = objModule.name,
                            Version = objModule.version,
                            DownloadPath = Config.NucleiServerURL + objModule.path,
                            FolderStruncture = strFolderStructure
                        };

                        // The same element object goes into both lists: the queue entry is removed
                        // once the module is handled, while the copy in _lstNucleiElement stays
                        // for the install step.
                        _lstKeyValuePair.Add(new KeyValuePair<string, NucleiElementVO>(objModule.name.ToString(), objNucleiElement));
                        _lstNucleiElement.Add(new KeyValuePair<string, NucleiElementVO>(objModule.name.ToString(), objNucleiElement));
                    }
                }
                 // Passes the field itself, not a copy, so every removal made during the download
                 // steps shrinks _lstKeyValuePair.
                 DownloadNucleiBundle(_lstKeyValuePair);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "NucleiBundleVM :: ProcessResponse() " + ex.Message, ex.StackTrace, Config.WriteLog);
                // Any failure while parsing or starting the downloads ends the run without moving
                // staged modules into place.
                OnNucleiBundleDownloadProcessComplete();
            }
        } 

        #endregion

        #region IsPathInsideFolder

        /// <summary>
        /// Checks whether the given path resolves to a location below the given base folder
        /// </summary>
        private static bool IsPathInsideFolder(string strBaseFolder, string strPath)
        {
            try
            {
                // A null or empty base is treated as the current directory. Trailing separators
                // are trimmed and exactly one is added, so "C:\B" and "C:\B\" both become "C:\B\".
                // This also stops "C:\Bx" from matching the base "C:\B".
                string strFullBase = Path.GetFullPath(string.IsNullOrEmpty(strBaseFolder) ? "." : strBaseFolder)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string strFullPath = Path.GetFullPath(strPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

                // GetFullPath resolves ".." segments before the test. "C:\B\x" (length 6) against
                // "C:\B\" (length 5) passes, "C:\B" itself is too short, and "C:\B\..\C" resolves
                // to "C:\C" and fails. The comparison ignores case.
                return strFullPath.Length > strFullBase.Length
                    && strFullPath.StartsWith(strFullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Paths that GetFullPath rejects, for example ones with invalid characters, count
                // as outside.
                return false;
            }
        }

        #endregion

        #endregion

        #region Nuclei Bundle Download

        #region DownloadNucleiBundle

        /// <summary>
        /// Initiates Bundle download if there exists an update else initiates the resource updation process
        /// </summary>
        /// <param name="listKeyValuePair">The Nuclei Bundle modules still to be checked</param>
        void DownloadNucleiBundle(List<KeyValuePair<string, NucleiElementVO>> listKeyValuePair)
        {
            // listBuff is the same list object as _lstKeyValuePair, so removing from it also
            // advances the shared queue.
            var listBuff = listKeyValuePair;
            if (listBuff.Count > 0)
            {
                // A module with no installed folder is new and is downloaded without a version
                // check.
                if (Directory.Exists(Config.NucleiBundlePath + listBuff[0].Value.FolderStruncture))
                {
                    // Errors from opening or parsing version.json are not caught in this method;
                    // they reach the catch block of whichever method called it.
                    using (StreamReader objStreamReader = new StreamReader(Config.NucleiBundlePath + listBuff[0].Value.FolderStruncture + @"\version.json"))
                    {
                        string                          strNucleiInfo  = objStreamReader.ReadToEnd();
                        dynamic                         objDynamic     = JsonConvert.DeserializeObject(strNucleiInfo);

                        // Exact string comparison: "1.0" against "1.00" counts as a different
                        // version and starts a download.
                        if (objDynamic.version.ToString().Equals(listBuff[0].Value.Version.ToString()))
                        {
                            listBuff.Remove(listBuff.First());

                            // Recurses once for each up-to-date module until a module needs
                            // downloading or the queue is empty.
                            if (listBuff.Count > 0)
                                DownloadNucleiBundle(listBuff);
                            else
                            {
                                // Reached when the rest of the queue was already current; modules
                                // staged earlier in the run are installed now.
                                UpdateNucleiBundleInProductResources();
                                OnNucleiBundleDownloadProcessComplete();
                            }
                        }
                        else
                        {
                            // The download uses _lstKeyValuePair[0], which is the same element as
                            // listBuff[0].
                            StartNucleiBundleDownload();
                        }
                    }
                }
                else
                    StartNucleiBundleDownload();
            }
            else
            {
                // An empty queue, for example when every module was filtered out, still runs the
                // transfer. With nothing staged, the transfer only clears the temporary folders
                // before the run completes.
                UpdateNucleiBundleInProductResources();
                OnNucleiBundleDownloadProcessComplete();
            }
        }

        #endregion

        #region UpdateNucleiBundleInProductResources

        /// <summary>
        /// Transfers updated Nuclei Bundle to Nuclei bundle product location
        /// and clears the temporarily created bundle directory
        /// </summary>
        void UpdateNucleiBundleInProductResources()
        {
            // Makes sure the bundle root exists so that the moves in the transfer have a parent
            // folder.
            if (!Directory.Exists(Config.NucleiBundlePath))
                Directory.CreateDirectory(Config.NucleiBundlePath);

            TransferUpdatedNucleiBundleToProductResources();
        }

        #endregion

        #region TransferUpdatedNucleiBundleToProductResources

        /// <summary>
        /// Transfers updated Nuclei bundle to nuclei bundle product location
        /// and clears the temporarily created download and unzip directory
        /// </summary>
        void TransferUpdatedNucleiBundleToProductResources()
        {
            // Holds the key of the module being moved when an exception occurs. It stays empty if
            // the failure happens before the first module, and then rollback does nothing.
            string strNucleiBundleNotToBeRolledBack = "";
            
            try
            {
                if (Directory.Exists(Config.EvraNexContent + @"\Nuclei"))
                {
                    // Walks every accepted module but moves only those that have an extracted
                    // folder in the staging area.
                    foreach (var item in _lstNucleiElement)
                    {
                        strNucleiBundleNotToBeRolledBack = item.Key;
                        if (Directory.Exists(Config.EvraNexContent + @"\Nuclei\" + item.Key))
                        {
                            // The installed copy is renamed with the suffix "_old" so that
                            // RollBackTransfer can restore it.
                            if (Directory.Exists(Config.NucleiBundlePath + item.Value.FolderStruncture))
                                Directory.Move(Config.NucleiBundlePath + item.Value.FolderStruncture, Config.NucleiBundlePath + item.Value.FolderStruncture + "_old");
                            else
                            {
                                // CreateDirectory builds every missing parent folder. Deleting
                                // only the leaf keeps those parents so that Directory.Move has an
                                // existing destination parent. For example, structure "\a\b" with
                                // no "a" folder leaves "a" in place.
                                Directory.CreateDirectory(Config.NucleiBundlePath + item.Value.FolderStruncture);
                                Directory.Delete(Config.NucleiBundlePath + item.Value.FolderStruncture);
                            }

                            // Directory.Move needs a free destination; the steps above either
                            // renamed the old folder or left the leaf folder missing.
                            Directory.Move(Config.EvraNexContent + @"\Nuclei\" + item.Key, Config.NucleiBundlePath + item.Value.FolderStruncture);
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // Puts earlier modules back to their previous versions before the error is logged.
                RollBackTransfer(strNucleiBundleNotToBeRolledBack);
                HandleException.ExceptionLogging(Config.LogFile, "NucleiBundleVM :: TransferUpdatedNucleiBundleToProductResources() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            // Runs after both success and rollback: it deletes the staging folder and every
            // remaining "_old" backup. After a rollback, the restored backups have already been
            // moved back and are not affected.
            ClearTempDirectories();
        }

        #endregion

        #region RollBackTransfer

        /// <summary>
        /// Restores the previous version of every transferred Nuclei Bundle module except the given one, unless its installed folder is missing
        /// </summary>
        void RollBackTransfer(string strNucleiBundleNotToBeRolledBack)
        {
            try
            {
                // An empty key means no module was moved yet, so there is nothing to restore.
                if (string.IsNullOrEmpty(strNucleiBundleNotToBeRolledBack))
                    return;

                foreach (var item in _lstNucleiElement)
                {
                    // A module is restored when its backup exists and it is not the failing
                    // module. The failing module is also restored when its installed folder is
                    // missing, that is, when the rename to "_old" worked but the move of the new
                    // folder did not. Example: A moved and B failed after its rename, so both A
                    // and B get their backups back.
                    if (Directory.Exists(Config.NucleiBundlePath + item.Value.FolderStruncture + "_old")
                        && (!item.Key.ToString().Equals(strNucleiBundleNotToBeRolledBack)
                            || !Directory.Exists(Config.NucleiBundlePath + item.Value.FolderStruncture)))
                    {
                        // The new content is deleted first because Directory.Move cannot overwrite
                        // an existing folder.
                        if (Directory.Exists(Config.NucleiBundlePath + item.Value.FolderStruncture))
                            Directory.Delete(Config.NucleiBundlePath + item.Value.FolderStruncture, true);

                        Directory.Move(Config.NucleiBundlePath + item.Value.FolderStruncture + "_old", Config.NucleiBundlePath + item.Value.FolderStruncture);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error here is logged only, and modules after the one that failed are not
                // restored.
                HandleException.ExceptionLogging(Config.LogFile, "NucleiBundleVM :: RollBackTransfer() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        #endregion

        #region ClearTempDirectories

        /// <summary>
        /// Clears the temporarily created download and unzip directory
        /// </summary>
        void ClearTempDirectories()
        {
            try
            {
                // Removes the staging folder, including zip files and extracted modules that were
                // not transferred.
                if (Directory.Exists(Config.EvraNexContent + @"\Nuclei"))
                    Directory.Delete(Config.EvraNexContent + @"\Nuclei", true);

                foreach (var item in _lstNucleiElement)
                {
                    if (Directory.Exists(Config.NucleiBundlePath + item.Value.FolderStruncture + "_old"))
                        Directory.Delete(Config.NucleiBundlePath + item.Value.FolderStruncture + "_old", true);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "NucleiBundleVM :: ClearTempDirectories() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        #endregion

        #region OnNucleiBundleDownloadProcessComplete

        /// <summary>
        /// Invokes and does clean up operations when Nuclei-Bundle download completes
        /// </summary>
        void OnNucleiBundleDownloadProcessComplete()
        {
            // Other code can poll this flag to learn that the run has ended, whatever its outcome.
            NucleiBundleDownloadProcessComplete = true;
            PopupViewModel.Instance.DisplayMessagePopup = false;
            PopupViewModel.Instance.HidePopUpMessage();
            // Both lists are emptied so that a later run starts with no modules left over.
            _lstKeyValuePair.Clear();
            _lstNucleiElement.Clear();
            // The Tick handler was already removed, so GetNucleiInfoFromServer must create and
            // subscribe a new timer.
            _objGetNucleiInfoTimer = null;
        }

        #endregion

        #endregion

        #region Start Download

        #region StartNucleiBundleDownload

        /// <summary>
        /// Aims to start downloading new/updated Nuclei Bundle if exists
        /// </summary>
        void StartNucleiBundleDownload()
        {
            try
            {
                // Staging folder that holds the downloaded zip files and their extracted contents.
                if (!Directory.Exists(Config.EvraNexContent + @"\Nuclei\"))
                    Directory.CreateDirectory(Config.EvraNexContent + @"\Nuclei\");

                // The handlers are added for each download and removed when it completes or fails,
                // which keeps one subscription per download.
                _objNucleiDownloadClient.DownloadProgressChanged    += new EventHandler<FileDownloadProgressChangedEventArgs>(NucleiBundleDownloadProgressChanged);
                _objNucleiDownloadClient.DownloadCompleted          += new EventHandler<FileDownloadCompletedEventArgs>(NucleiBundleDownloadCompleted);
                _objNucleiDownloadClient.ProgressUpdateFrequency     = DownloadFileAsyncExtended.UpdateFrequency.COARSE;
                // Always downloads the module at the front of the queue.
                string strDownloadPath  = _lstKeyValuePair[0].Value.DownloadPath;
                // UnzipNucleiBundle rebuilds this same path to find the archive.
                string strTargetPath    = Config.EvraNexContent + @"\Nuclei\" + _lstKeyValuePair[0].Key + CommonUtil.ConcatenateString(".", "zip");

                DownloadParams  objDownloadParams = new DownloadParams();

                // The Uri constructor throws on a malformed address, and the catch block below
                // ends the run.
                objDownloadParams.Uri       = new Uri(strDownloadPath);
                objDownloadParams.Path      = strTargetPath;
                // The module name goes into the token that the download events receive back.
                objDownloadParams.ExtraInfo = _lstKeyValuePair[0].Key;

                _objNucleiDownloadClient.DowloadFileAsync(strDownloadPath, strTargetPath, objDownloadParams, false);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "NucleiBundleVM :: StartNucleiBundleDownload() " + ex.Message, ex.StackTrace, Config.WriteLog);
                // Removing a new delegate works because delegates are equal when their target and
                // method match.
                _objNucleiDownloadClient.DownloadProgressChanged -= new EventHandler<FileDownloadProgressChangedEventArgs>(NucleiBundleDownloadProgressChanged);
                _objNucleiDownloadClient.DownloadCompleted -= new EventHandler<FileDownloadCompletedEventArgs>(NucleiBundleDownloadCompleted);
                ClearTempDirectories();
                // A failed start ends the whole run, and any modules already staged are discarded
                // without being installed.
                OnNucleiBundleDownloadProcessComplete();
            }
        }

        #endregion

        #region NucleiBundleDownloadProgressChanged

        /// <summary>
        /// Handles the DownloadProgressChanged event of the Nuclei Bundle control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FileDownloadProgressChangedEventArgs"/> instance containing the event data.</param>
        void NucleiBundleDownloadProgressChanged(object sender, FileDownloadProgressChangedEventArgs e)
        {
            try
            {
                // The token is the DownloadParams given at start. The byte counts stored here are
                // checked when the download completes.
                DownloadParams objDownloadParams = (DownloadParams)e.UserToken;
                objDownloadParams.TotalByte = e.TotalBytesToReceive;
                objDownloadParams.ReceivedByte = e.BytesReceived;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "NucleiBundleVM :: NucleiBundleDownloadProgressChanged() " + ex.Message, ex.StackTrace, Config.WriteLog);
                // On failure the staging folder is cleared, but the run is not ended in this
                // handler.
                ClearTempDirectories();
            }
        }

        #endregion

        #region NucleiBundleDownloadCompleted

        /// <summary>
        /// Handles the DownloadCompleted event of the Nuclei Bundle DialogBox.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FileDownloadCompletedEventArgs"/> instance containing the event data.</param>
        void NucleiBundleDownloadCompleted(object sender, FileDownloadCompletedEventArgs e)
        {
            DownloadParams objDownloadParams = (DownloadParams)e.UserToken;

            try
            {
                // Pauses for 100 ms on the calling thread before handling completion.
                System.Threading.Thread.Sleep(100);
                // The handlers are detached before the next download attaches them again.
                _objNucleiDownloadClient.DownloadProgressChanged -= new EventHandler<FileDownloadProgressChangedEventArgs>(NucleiBundleDownloadProgressChanged);
                _objNucleiDownloadClient.DownloadCompleted -= new EventHandler<FileDownloadCompletedEventArgs>(NucleiBundleDownloadCompleted);

                // Example: total 5000 and received 5000 goes on to extraction, and received 4000
                // does not. A total of 0 always counts as invalid, even when the received count is
                // also 0.
                if (objDownloadParams.ReceivedByte == objDownloadParams.TotalByte && objDownloadParams.TotalByte != 0)
                    UnzipNucleiBundle();
                else
                    OnInvalidNucleiBundleZip();
            }
            catch (Exception ex)
            {
                OnInvalidNucleiBundleZip();
                HandleException.ExceptionLogging(Config.LogFile, "NucleiBundleVM :: NucleiBundleDownloadCompleted() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        #endregion

        #region UnzipProcess

        #region UnzipNucleiBundle

        /// <summary>
        /// Aims at unzipping Nuclei Bundle module if downloaded
        /// </summary>
        void UnzipNucleiBundle()
        {
            // The same staging zip path that StartNucleiBundleDownload wrote to.
            string strUnZipFileNucleiBundlePath = Config.EvraNexContent + @"\Nuclei\" + _lstKeyValuePair[0].Key + CommonUtil.ConcatenateString(".", "zip");
            FileInfo objFileInfo = new FileInfo(strUnZipFileNucleiBundlePath);

            try
            {
                if (objFileInfo.Exists)
                {
                    // Ionic.Zip's CheckZip verifies that the archive can be read before extraction
                    // starts.
                    if (ZipFile.CheckZip(strUnZipFileNucleiBundlePath))
                    {
                        UnzipTaskVO objUnzipTaskVO = new UnzipTaskVO();

                        objUnzipTaskVO.ZipFilePath = strUnZipFileNucleiBundlePath;
                        // Extracts into the staging folder of the module, which is the folder that
                        // the transfer step moves into place.
                        objUnzipTaskVO.UnzipPath = Config.EvraNexContent + @"\Nuclei\" + _lstKeyValuePair[0].Key;
                        objUnzipTaskVO.DeleteZipAfterExtraction = true;

                        Unzip objNucleiBundleUnzip = new Unzip();
                        // Extraction runs as a task, and OnNucleiBundleUnzipComplete continues the
                        // queue when it finishes.
                        objNucleiBundleUnzip.StartTask(objUnzipTaskVO, OnNucleiBundleUnzipComplete);
                    }
                    else OnInvalidNucleiBundleZip();
                }
                else OnInvalidNucleiBundleZip();
            }
            catch (Exception ex)
            {
                OnInvalidNucleiBundleZip();
                HandleException.ExceptionLogging(Config.LogFile, "NucleiBundleVM :: UnzipNucleiBundle() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        #endregion

        #region OnInvalidNucleiBundleZip

        /// <summary>
        /// Invokes and perform clean-up operations if downloaded Nuclei Bundle module has been corrupted
        /// </summary>
        void OnInvalidNucleiBundleZip() 
        {
            // Discards every staged module, including ones extracted earlier in this run, and ends
            // the run without a transfer.
            ClearTempDirectories();
            OnNucleiBundleDownloadProcessComplete();
        }

        #endregion

        #region OnNucleiBundleUnzipComplete

        /// <summary>
        /// Invokes and performs clean-up operations when Nuclei bundle Unzip process completes
        /// </summary>
        protected virtual void OnNucleiBundleUnzipComplete()
        {
            try
            {
                // Drops the module that was just extracted. The next call either starts the next
                // download or, once the queue is empty, transfers the staged modules and completes
                // the run.
                _lstKeyValuePair.Remove(_lstKeyValuePair.First());
                DownloadNucleiBundle(_lstKeyValuePair);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "NucleiBundleVM :: OnNucleiBundleUnzipComplete() " + ex.Message, ex.StackTrace, Config.WriteLog);
                // If continuing fails, the queue is emptied and the modules staged so far are
                // still installed.
                _lstKeyValuePair.Clear();
                UpdateNucleiBundleInProductResources();
                ClearTempDirectories();
            }

            // After the last module, DownloadNucleiBundle has already completed the run and
            // emptied the queue, so this second call only sets the same state again. While a
            // further download is running, the queue is not empty and the run is left open.
            if (_lstKeyValuePair.Count == 0)
            {
                OnNucleiBundleDownloadProcessComplete();
            }
        }

        #endregion


        #endregion

        #endregion

        #region GetNucleiInfoFromServer

        /// <summary>
        /// Initiates timer for updating Nuclei Bundle module at application startup
        /// </summary>
        public void GetNucleiInfoFromServer()
        {
            // With persistent login or with downloads disabled, the run completes at once and no
            // request is sent.
            if(CommonUtil._bPersistentLogIn || !Config.AllowNucleiBundleDownload)
            {
                OnNucleiBundleDownloadProcessComplete();
            }
            else
            {
                // The existing timer is reused while a run is active; it is only null before the
                // first run or after completion.
                if (_objGetNucleiInfoTimer == null)
                {
                    // A DispatcherTimer ticks on the dispatcher of the thread that creates it, so
                    // the Tick handler runs on that thread.
                    _objGetNucleiInfoTimer = new DispatcherTimer(DispatcherPriority.Normal) { Interval = new TimeSpan(0, 0, 0, 0, 50) };
                    _objGetNucleiInfoTimer.Tick += GetNucleiInfoTimer_Tick;
                }
                
                _objGetNucleiInfoTimer.Start();

            }
        }
        #endregion

        #endregion
    }
}
