/*
 * Keeps a product's learner resources in step with the server, and records and plays back audio
 * for the reader. SyncProductResources is the entry point. Depending on read-only mode, user type
 * and config flags, it blocks the reader UI and loads pending rows from the local database into a
 * Hashtable keyed "1", "2", and so on. CheckForUplaodProcess then either uploads or deletes each
 * entry, asks the service for resource info, or finishes locally by deleting temp files or
 * preparing JSON and unblocking the UI. Recording sends WASAPI capture data into a WaveFileWriter,
 * while playback drives a WPF MediaPlayer on the UI dispatcher and answers the reader with a JSON
 * status. Both share the capture, writer, player and pending-data fields of the partial class.
 */
#region "Imports"

using System;
using System.Windows;
using System.Windows.Threading;
using System.Collections;
using evranex.com.magic.model;
using static evranex.com.utils.CommonUtil;
using evranex.com.magic.config;
using System.Linq;

using System.Data;
using evranex.com.magic.vm.externalComponents;
using evranex.com.magic.vo;
using evranex.com.magic.events;
using System.IO;
using System.Windows.Media;

using evranex.com.utils;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System.Speech.Synthesis;
#endregion

namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        #region "Support Methods"

        /// <summary>
        /// Sends only the pending teacher-submission data to the reader, tagged with its response
        /// function name. Afterwards it clears both strings and marks the data as sent. With no
        /// handler attached nothing is cleared, so the data stays pending for a later call.
        /// </summary>
        private void InvokeEventWithTeacherSubmissionData()
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot lead to invoking null.
            var readerInvoker = InvokeReaderMethodWithProductResourceData;
            if (readerInvoker != null)
            {
                ReaderResponseEventArgs objTeacherSubmissionDataResponse = new ReaderResponseEventArgs();
                objTeacherSubmissionDataResponse.Data = _strProductResourcesTecherSubmissionData;
                objTeacherSubmissionDataResponse.ResponseFunction = ProductResourcesTeacherSubmissionDataResponseMethod;
                readerInvoker(this, objTeacherSubmissionDataResponse);
                ProductResourcesTeacherSubmissionDataResponseMethod = string.Empty;
                _strProductResourcesTecherSubmissionData = string.Empty;
                _bProductResourcesDataSent = true;
            }
        }

        /// <summary>
        /// Sends two messages through the same handler in a fixed order, product resource data
        /// first and then teacher-submission data. Each pending string and its response function
        /// are cleared once sent, and the sent flag is set only after both.
        /// </summary>
        private void InvokeEventWithProductResourcesData()
        {
            var readerInvoker = InvokeReaderMethodWithProductResourceData;
            if (readerInvoker != null)
            {
                ReaderResponseEventArgs objProductResourcesDataResponse = new ReaderResponseEventArgs();
                objProductResourcesDataResponse.Data = _strProductResourcesData;
                objProductResourcesDataResponse.ResponseFunction = ProductResourcesDataResponseMethod;
                readerInvoker(this, objProductResourcesDataResponse);
                ProductResourcesDataResponseMethod = string.Empty;
                _strProductResourcesData = string.Empty;

                // The same event args object is reused for the second message, so Data and
                // ResponseFunction are overwritten after the first invocation has returned.
                objProductResourcesDataResponse.Data = _strProductResourcesTecherSubmissionData;
                objProductResourcesDataResponse.ResponseFunction = ProductResourcesTeacherSubmissionDataResponseMethod;
                readerInvoker(this, objProductResourcesDataResponse);
                ProductResourcesTeacherSubmissionDataResponseMethod = string.Empty;
                _strProductResourcesTecherSubmissionData = string.Empty;
                _bProductResourcesDataSent = true;
            }
        }

        /// <summary>
        /// Starts recording from the default multimedia capture device into the file strFilePath +
        /// strFileName. The two are joined by plain concatenation, so the path must end with a
        /// separator. Returns true only when StartRecording was reached; any exception stops
        /// capture, is logged, and yields false.
        /// </summary>
        private bool OnStartRecordingAudio(string strFilePath, string strFileName)
        {
            bool flag = false;
            try
            {
                MMDeviceEnumerator enummerator = new MMDeviceEnumerator();
                MMDevice[] devices = enummerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToArray();
                MMDevice defDevice = enummerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Multimedia);
                // Picks the entry among the active capture endpoints whose ID matches the default
                // device, so that a device known to be active is used.
                MMDevice device = devices.FirstOrDefault(c => c.ID == defDevice.ID);
                capture = new WasapiCapture(device);
                capture.ShareMode = AudioClientShareMode.Shared;
                // Shared mode at 48000 Hz, 16-bit, 2 channels: 48000 × 2 bytes × 2 channels =
                // 192000 bytes of audio written per second of recording.
                capture.WaveFormat = new NAudio.Wave.WaveFormat(48000, 16, 2);
                
                capture.DataAvailable += waveSource_DataAvailable;


                // The directory is only created for a non-empty path; with an empty path the
                // writer opens strFileName relative to the working directory.
                if (!string.IsNullOrEmpty(strFilePath))
                {
                    CreateDirectory(strFilePath);
                }
                _objWaveFile = new WaveFileWriter(strFilePath + strFileName, capture.WaveFormat);
                capture.StartRecording();
                flag = true;
            }
            catch (Exception ex)
            {
                // Stops any capture that was already created before the failure, so it does not
                // keep raising DataAvailable.
                OnStopRecordingAudio();
                evranex.com.utils.HandleException.ExceptionLogging(Config.LogFile, "OnStartRecordingAudio() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return flag;
        }

        /// <summary>
        /// Only asks the capture to stop. The capture and the wave file are disposed in
        /// waveSource_RecordingStopped, and stop errors are logged rather than thrown.
        /// </summary>
        private void OnStopRecordingAudio()
        {
            try
            {
                if (capture != null)
                {
                    capture.StopRecording();
                }
            }
            catch (Exception ex)
            {
                evranex.com.utils.HandleException.ExceptionLogging(Config.LogFile, "OnStopRecordingAudio() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Writes only BytesRecorded bytes, not the whole buffer, and flushes after every chunk so
        /// the file on disk holds everything captured so far. Chunks arriving after the writer has
        /// been disposed and nulled are dropped.
        /// </summary>
        private void waveSource_DataAvailable(object sender, WaveInEventArgs e)
        {
            if (_objWaveFile != null)
            {
                
                _objWaveFile.Write(e.Buffer, 0, e.BytesRecorded);
                _objWaveFile.Flush();
                
            }
        }

        /// <summary>
        /// Ends a recording completely: it stops capture, then disposes the capture and the writer,
        /// which closes the WAV file. Both fields are nulled, so repeated calls do nothing and late
        /// DataAvailable chunks are ignored. The arguments are not used, which is why
        /// DeleteTempFiles can pass nulls.
        /// </summary>
        private void waveSource_RecordingStopped(object sender, StoppedEventArgs e)
        {
            OnStopRecordingAudio();

            if (capture != null)
            {
                capture.Dispose();
                capture = null;
            }

            if (_objWaveFile != null)
            {
                _objWaveFile.Dispose();
                _objWaveFile = null;
            }
        }


        /// <summary>
        /// Makes a numbered backup copy of every recording in
        /// &lt;base&gt;&lt;productID&gt;\UserData\&lt;user&gt;\AudioRecordings\, creating that
        /// folder if needed. The base comes from GetPath. Files already named with "_TempFile_" are
        /// skipped, so copies are not copied again.
        /// </summary>
        private void CreateTempFiles(string strProductID)
        {
            var path = GetPath();
            if (!Directory.Exists(path + strProductID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\"))
            {
                Directory.CreateDirectory(path + strProductID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\");
            }
            DirectoryInfo directoryInfo = new DirectoryInfo(path + strProductID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\");
            // The listing is taken once, so copies made during this loop are not seen when
            // numbering later files in the same pass.
            FileInfo[] files = directoryInfo.GetFiles();
            foreach (var file in files)
            {
                if (!Path.GetFileNameWithoutExtension(file.FullName).Contains("_TempFile_"))
                {
                    try
                    {
                        int iTempFileMaxCount = 0;
                        // The counter is set from the number parsed out of the last matching copy
                        // in the array. For example, "rec1_TempFile_1" loses "rec1", then
                        // "_TempFile_", leaving "1".
                        foreach (var file1 in files)
                        {
                            bool blnTempFileExist = Path.GetFileNameWithoutExtension(file1.FullName).StartsWith(Path.GetFileNameWithoutExtension(file.FullName) + "_TempFile_", StringComparison.Ordinal);
                            if (blnTempFileExist)
                            {
                                iTempFileMaxCount = Convert.ToInt32(Path.GetFileNameWithoutExtension(file1.FullName).Replace(Path.GetFileNameWithoutExtension(file.FullName), "").Replace("_TempFile_", "").Replace("wav", ""));
                            }
                        }
                        // Appends the next number before the extension. With no existing copy,
                        // "rec1.wav" becomes "rec1_TempFile_1.wav", and after
                        // "rec1_TempFile_1.wav" it becomes "rec1_TempFile_2.wav". A parse failure
                        // or an existing target throws, is logged for that file only, and the loop
                        // moves on.
                        File.Copy(file.FullName, file.FullName.Replace(".wav", "_TempFile_" + (++iTempFileMaxCount) + ".wav"));
                    }
                    catch (Exception ex)
                    {
                        evranex.com.utils.HandleException.ExceptionLogging(Config.LogFile, "CreateTempFiles() " + ex.Message, ex.StackTrace, Config.WriteLog);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the base folder for user data: "&lt;Common Documents&gt;\NFR\" in read-only
        /// mode, otherwise the configured session data path.
        /// </summary>
        private string GetPath()
        {
            string strPath;
            if (Config.ReadOnlyMode)
            {
                strPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\NFR\\";
            }
            else
            {
                strPath = Config.ProductSessionDataPath;
            }
            return strPath;
        }

        /// <summary>
        /// Ends any recording in progress, then deletes every file whose name contains "_TempFile_"
        /// from the product's AudioRecordings folder. It always uses Config.ProductSessionDataPath
        /// rather than GetPath. A file that fails to delete is logged and skipped, while
        /// folder-level errors are caught by the outer handler.
        /// </summary>
        private void DeleteTempFiles(string strProductID)
        {
            try
            {
                if (Directory.Exists(Config.ProductSessionDataPath + strProductID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\"))
                {
                    // The recording is stopped and the wave file disposed first, so the file is
                    // closed before files in the folder are deleted.
                    waveSource_RecordingStopped(null, null);

                    DirectoryInfo directoryInfo = new DirectoryInfo(Config.ProductSessionDataPath + strProductID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\");
                    FileInfo[] files = directoryInfo.GetFiles();
                    foreach (var file in files)
                    {
                        if (Path.GetFileNameWithoutExtension(file.FullName).Contains("_TempFile_"))
                        {
                            try
                            {
                                File.Delete(file.FullName);
                            }
                            catch (Exception ex)
                            {
                                evranex.com.utils.HandleException.ExceptionLogging(Config.LogFile, "DeleteTempFiles1() " + ex.Message, ex.StackTrace, Config.WriteLog);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                evranex.com.utils.HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : DeleteTempFiles2() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Reads the unsynced rows of the "AnnotationFilesData" table and, only while the network
        /// is available, turns each row into a ProductResource queued for upload. The database
        /// query runs even when offline, and a missing table or column throws and is logged.
        /// </summary>
        private void CheckProductResources()
        {
            try
            {
                DataRowCollection objDataRows = DatabaseManager.Instance.FetchProductResourceData(GetValidID(_objProductViewModel), LoginVM.Instance.UserName, "false").Tables["AnnotationFilesData"].Rows;

                if (evranex.com.utils.Network.IsAvailable)
                {
                    for (int i = 0; i < objDataRows.Count; i++)
                    {
                        DataRow objRow = objDataRows[i];
                        ProductResource objProductResource = new ProductResource();
                        objProductResource.UserID = objRow["userID"].ToString().Trim();
                        objProductResource.ProductID = objRow["productID"].ToString().Trim();
                        objProductResource.PageTitle = objRow["pageTitle"].ToString().Trim();
                        objProductResource.ActionType = objRow["actionType"].ToString().Trim();
                        objProductResource.ResourceType = objRow["resourceType"].ToString().Trim();
                        objProductResource.FileLocalPath = objRow["fileLocalPath"].ToString().Trim();
                        objProductResource.ObjectID = objRow["objectID"].ToString().Trim();
                        // Keys are "1".."n" from the row index. This relies on the Hashtable being
                        // freshly created by SyncProductResources, since Add throws on a duplicate
                        // key.
                        var key = (i + 1).ToString();
                        _objHashtableToUploadResources.Add(key,objProductResource);
                    }
                }
            }
            catch (Exception ex)
            {
                evranex.com.utils.HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : CheckProductResources() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        /// <summary>
        /// Queues teacher-submission rows like CheckProductResources, adding the hotspot ID and
        /// resource status. It can run after that method or on its own.
        /// </summary>
        private void CheckProductResourcesTeacherSubmission()
        {
            try
            {
                DataRowCollection objDataRows = DatabaseManager.Instance.FetchProductResourceTeacherSubmissionData(GetValidID(_objProductViewModel), LoginVM.Instance.UserName, "false").Tables["AnnotationFilesDataTeacherSubmission"].Rows;

                if (evranex.com.utils.Network.IsAvailable)
                {
                    for (int i = 0; i < objDataRows.Count; i++)
                    {
                        DataRow objRow = objDataRows[i];
                        ProductResource objProductResource = new ProductResource();
                        objProductResource.UserID = objRow["userID"].ToString().Trim();
                        objProductResource.ProductID = objRow["productID"].ToString().Trim();
                        objProductResource.PageTitle = objRow["pageTitle"].ToString().Trim();
                        objProductResource.ActionType = objRow["actionType"].ToString().Trim();
                        objProductResource.ResourceType = objRow["resourceType"].ToString().Trim();
                        objProductResource.FileLocalPath = objRow["fileLocalPath"].ToString().Trim();
                        objProductResource.ObjectID = objRow["objectID"].ToString().Trim();
                        objProductResource.HotSpotID = objRow["HotSpotID"].ToString().Trim();
                        objProductResource.Status = objRow["resourceStatus"].ToString().Trim();
                        // Keys continue from the current count, so after three annotation rows the
                        // first submission row gets "4". UploadProductResources can then walk one
                        // unbroken range starting at "1".
                        var key = (_objHashtableToUploadResources.Count + 1).ToString();
                        _objHashtableToUploadResources.Add(key, objProductResource);
                    }
                }
            }
            catch (Exception ex)
            {
                evranex.com.utils.HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : CheckProductResources() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Resets the uploaded count, records the total, and dispatches each queued entry by key
        /// "1" to "Count". An ActionType equal to "DELETE", ignoring case, goes to the server
        /// delete; every other action is uploaded.
        /// </summary>
        private void UploadProductResources()
        {
            _iTotalProductResourcesUploaded = 0;
            _iTotalProductResourcesToUpload = _objHashtableToUploadResources.Count;
            for (int i = 0; i < _iTotalProductResourcesToUpload; i++)
            {
                var key = (i + 1).ToString();
                if (((ProductResource)_objHashtableToUploadResources[key]).ActionType.ToUpper().Equals("DELETE"))
                {
                    DeleteProductResourceFromServer(_objHashtableToUploadResources, key);
                }
                else
                {
                    UploadProductResourceOnServer(_objHashtableToUploadResources, key);
                }
            }
        }

        /// <summary>
        /// Decides the next sync step, in this order: pending entries with network go to upload,
        /// and an open product with network requests either resource info or teacher-submission
        /// info, depending on bGerProductResources. A closing product (null) deletes temp files and
        /// unblocks with true. An open product with no network builds the JSON locally and unblocks
        /// with false.
        /// </summary>
        private void CheckForUplaodProcess(ProductViewModel objProductVM, bool bGerProductResources)
        {
            if (_objHashtableToUploadResources.Count > 0 && evranex.com.utils.Network.IsAvailable)
            {
                UploadProductResources();
            }
            else if (objProductVM != null && evranex.com.utils.Network.IsAvailable && bGerProductResources)
            {
                ServiceManager.Instance.GetProductResourcesInfo(GetValidID(_objProductViewModel), LoginVM.Instance.Token);
            }
            else if (objProductVM != null && evranex.com.utils.Network.IsAvailable && !bGerProductResources)
            {
                ServiceManager.Instance.GetProductResourcesSubmitToTeacherInfo(GetValidID(_objProductViewModel), LoginVM.Instance.Token, LoginVM.Instance.UserName);
            }
            else if (objProductVM == null)
            {
                DeleteTempFiles(_strProductID);
                UnblockReaderUI(true);
            }
            else
            {
                PrepareJSON();
                UnblockReaderUI(false);
            }
        }

        /// <summary>
        /// Maps a playback action, ignoring case, to the status word reported back to the reader,
        /// for example "Pause" to "paused". An unknown action gives an empty string.
        /// </summary>
        private String ResponseMessage(String strAction)
        {
            String strStatus = String.Empty;
            if (strAction.ToLower().Equals("play"))
            {
                strStatus = "playing";
            }
            else if (strAction.ToLower().Equals("pause"))
            {
                strStatus = "paused";
            }
            else if (strAction.ToLower().Equals("replay"))
            {
                strStatus = "replaying";
            }
            else if (strAction.ToLower().Equals("stop"))
            {
                strStatus = "stopped";
            }
            else if (strAction.ToLower().Equals("end"))
            {
                strStatus = "ended";
            }
            else if (strAction.ToLower().Equals("reset"))
            {
                strStatus = "reset";
            }
            else if (strAction.ToLower().Equals("stopcurrent"))
            {
                strStatus = "stopcurrent";
            }
            return strStatus;
        }

        /// <summary>
        /// Runs the action synchronously on the UI dispatcher, because the MediaPlayer is created
        /// and controlled there. An exception from the action, which Dispatcher.Invoke passes back,
        /// or from a null action, marks the response as failed. When a response function is given,
        /// the reader always gets a reply from the finally block.
        /// </summary>
        private void PlayPauseAudio(String strFile, String strAction, String strResponseFunction)
        {
            var blnResponseStatus = true;
            String strStatus = String.Empty;
            try
            {
                strStatus = ResponseMessage(strAction);
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    switch (strAction.ToLower())
                    {
                        case "play":
                        case "reset":
                            HandlePlayAndResetCase(strFile);
                            break;

                        case "replay":
                            HandleReplayCase();
                            break;

                        case "pause":
                            HandlePauseCase();
                            break;

                        case "stop":
                        case "stopcurrent":
                        case "end":
                            if (objMediaPlayer != null)
                            {
                                // Clearing the resource type makes OnPlayComplete do nothing for
                                // this player. The MediaEnded handler is removed before closing,
                                // and the field is nulled, so later pause or replay calls are
                                // no-ops.
                                _iPlayAudioResourceType = 0;
                                objMediaPlayer.Stop();
                                objMediaPlayer.MediaEnded -= background_MediaEnded;
                                objMediaPlayer.Close();
                                objMediaPlayer = null;
                            }
                            break;
                    }
                }));
            }
            catch (Exception)
            {
                blnResponseStatus = false;
            }
            finally
            {
                if (!String.IsNullOrEmpty(strResponseFunction))
                {
                    var readerInvoker = InvokeReaderMethodWithProductResourceData;
                    if (readerInvoker != null)
                    {
                        ReaderResponseEventArgs objResponse = new ReaderResponseEventArgs();
                        if (blnResponseStatus)
                        {
                            // For "play" this sends
                            // {"object":{"code":200,"diagMessage":"playing"}}. An unrecognised
                            // action still reports 200, with an empty diagMessage.
                            objResponse.Data = "{\"object\":{\"code\":200,\"diagMessage\":\"" + strStatus + "\"}}";
                        }
                        else
                        {
                            objResponse.Data = "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\"}}";
                        }
                        objResponse.ResponseFunction = strResponseFunction;
                        readerInvoker(this, objResponse);
                    }
                }
            }
        }

        /// <summary>
        /// Pausing also detaches the end handler; HandleReplayCase attaches it again when playback
        /// resumes.
        /// </summary>
        private void HandlePauseCase()
        {

            if (objMediaPlayer != null)
            {
                objMediaPlayer.Pause();
                objMediaPlayer.MediaEnded -= background_MediaEnded;
            }
        }

        /// <summary>
        /// Resumes the existing player from where it was paused and reattaches the end handler.
        /// Without a player nothing happens.
        /// </summary>
        private void HandleReplayCase()
        {
            if (objMediaPlayer != null)
            {
                objMediaPlayer.Play();
                objMediaPlayer.MediaEnded += background_MediaEnded;
            }
        }

        /// <summary>
        /// Closes any current player before starting a new one, so only one plays at a time. An
        /// empty file name therefore just stops playback, which is how "reset" can be used without
        /// a file. The file string must form an absolute Uri, or the constructor throws and the
        /// reply reports failure.
        /// </summary>
        private void HandlePlayAndResetCase(string strFile)
        {
            if (objMediaPlayer != null)
            {
                objMediaPlayer.MediaEnded -= background_MediaEnded;
                objMediaPlayer.Close();
                objMediaPlayer = null;
            }

            if (!String.IsNullOrEmpty(strFile))
            {
                objMediaPlayer = new MediaPlayer();
                objMediaPlayer.Open(new Uri(strFile));
                objMediaPlayer.Play();
                objMediaPlayer.MediaEnded += background_MediaEnded;
            }
        }

        /// <summary>
        /// Forwards the player's end of playback to OnPlayComplete.
        /// </summary>
        private void background_MediaEnded(object sender, EventArgs e)
        {
            OnPlayComplete();
        }

        /// <summary>
        /// At the end of playback, passes "stop" to PlayPauseReplayStopAudioV2. UpdateRecordingView
        /// is raised only when that call returns true.
        /// </summary>
        private void background_MediaEndedV2(object sender, EventArgs e)
        {
            if (PlayPauseReplayStopAudioV2(string.Empty, "stop"))
            {
                UpdateRecordingView?.Invoke(string.Empty, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Tells the reader that playback ended, using the response function that matches the
        /// resource type set when playback started: 1 for page-level recordings, 2 for submitted
        /// recordings. Any other value, such as 0 after a stop, sends nothing. The "end" action
        /// also closes the player.
        /// </summary>
        private void OnPlayComplete()
        {
            if (_iPlayAudioResourceType.Equals(1))
            {
                PlayPauseAudio(string.Empty, "end", "sapphirePageLevelManipulateRecording");
            }
            else if (_iPlayAudioResourceType.Equals(2))
            {
                PlayPauseAudio(string.Empty, "end", "sapphireSubmittedManipulateRecording");
            }
        }

        /// <summary>
        /// Recursively deletes "&lt;Common Documents&gt;\NFR", the read-only-mode base folder used
        /// by GetPath. Failures are logged and not rethrown.
        /// </summary>
        private void DeleteAudioFolder()
        {
            try
            {
                if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\NFR"))
                {
                    Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\NFR", true);
                }
            }
            catch (Exception ex)
            {
                evranex.com.utils.HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : DeleteAudioFolder() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        #endregion

        #region "Public Methods"

        /// <summary>
        /// Called both when a product opens and when it closes, with objProductVM null on close. In
        /// read-only or debug read-only mode it never syncs: it only clears the NFR folder,
        /// unblocks on close, or stores the product on open.
        /// </summary>
        public void SyncProductResources(String strProductID, ProductViewModel objProductVM)
        {
            try
            {
                if (Config.ReadOnlyMode || Config.ReadOnlyModeDebug)
                {
                    if (objProductVM == null)
                    {
                        UnblockReaderUI(true);
                        DeleteAudioFolder();
                        return;
                    }
                }

                // Deleting the audio folder containing responses for other Apps
                if (Config.ReadOnlyMode || Config.ReadOnlyModeDebug)
                {
                    if (objProductVM != null)
                    {
                        _strProductID = strProductID;
                        _objProductViewModel = objProductVM;
                        DeleteAudioFolder();
                        return;
                    }
                }

                // A closing product is one passed as null; the sent flag is reset so that this
                // run's data counts as unsent.
                _bProductResourcesDataSent = false;
                _bProductClosing = objProductVM == null;

                BlockReaderUI();

                // A new Hashtable on every call restarts the keys at "1". It is dropped again once
                // the synchronous dispatch below has run.
                _objHashtableToUploadResources = new Hashtable();
                // Learner-type users with resource sync enabled queue annotation rows and, if
                // enabled, teacher-submission rows, then request resource info. Any user with only
                // teacher-submission sync enabled queues and requests submissions alone.
                if ((LoginVM.Instance.UserTypeInJSON.Equals("LEARNER") || LoginVM.Instance.UserTypeInJSON.Equals("IND_LEARNER") || LoginVM.Instance.UserTypeInJSON.Equals("IND_USER")) && Config.SyncProductResources)
                {
                    _strProductID = strProductID;
                    UpdateVM(objProductVM);
                    CheckProductResources();
                    if (Config.SyncProductResourcesTeacherSubmission)
                    {
                        CheckProductResourcesTeacherSubmission();
                    }
                    CheckForUplaodProcess(objProductVM, true);
                }
                else if (Config.SyncProductResourcesTeacherSubmission)
                {
                    _strProductID = strProductID;
                    UpdateVM(objProductVM);
                    CheckProductResourcesTeacherSubmission();
                    CheckForUplaodProcess(objProductVM, false);
                }
                else if (objProductVM == null)
                {
                    // With no sync configured, closing cleans up temp files using the product ID
                    // stored on an earlier call, because the parameter is not assigned here.
                    DeleteTempFiles(_strProductID);
                    UnblockReaderUI(true);
                }
                else
                {
                    _strProductID = strProductID;
                    _objProductViewModel = objProductVM;
                    PrepareJSON();
                    UnblockReaderUI(false);
                }
                _objHashtableToUploadResources = null;
            }
            catch (Exception ex)
            {
                // The reader UI is unblocked to match open or close before the error is logged, so
                // a failed sync does not leave the reader blocked outside read-only mode.
                HandleExceptionAndUnblockReaderUI(objProductVM);
                evranex.com.utils.HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : SyncProductResources() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Keeps the previous view model when closing, so GetValidID(_objProductViewModel) still
        /// refers to the product being closed.
        /// </summary>
        private void UpdateVM(ProductViewModel objProductVM)
        {
            if (objProductVM != null)
            {
                _objProductViewModel = objProductVM;
            }
        }

        /// <summary>
        /// Repeats the end-of-sync unblocking after a failure, with true for close and false for
        /// open. In read-only mode it does nothing.
        /// </summary>
        private void HandleExceptionAndUnblockReaderUI(ProductViewModel objProductVM)
        {
            if (objProductVM == null && !Config.ReadOnlyMode)
            {
                DeleteTempFiles(_strProductID);
                UnblockReaderUI(true);
            }
            else if (objProductVM != null && !Config.ReadOnlyMode)
            {
                UnblockReaderUI(false);
            }
        }

        /// <summary>
        /// Blocks the reader only when one of the sync features is enabled, the only cases in which
        /// SyncProductResources goes on to sync.
        /// </summary>
        private void BlockReaderUI()
        {
            if (Config.SyncProductResources || Config.SyncProductResourcesTeacherSubmission)
            {
                MReadManager.Instance.BlockReaderUI();
            }
        }
        #endregion

    }
}
