/*
 * Syncs a user's product resources with the server and passes the replies to the reader, records
 * microphone audio to WAV files, keeps numbered temp copies of those recordings, and plays clips
 * through one shared media player. SyncProductResources is the entry point. It blocks the reader
 * UI, queues rows from the local database in _objHashtableToUploadResources, and then uploads
 * them, asks the service for resource info, or prepares JSON and unblocks the UI.
 * SendProductResourcesData later delivers up to two pending reply strings through
 * InvokeReaderMethodWithProductResourceData; _bProductResourcesDataSent limits each sync pass to
 * one delivery. Playback commands run on the WPF dispatcher and answer the reader with a small
 * JSON status; when a clip finishes, PlayPauseAudio is called again with an "end" action.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.vo;
using evranex.com.magic.model;
using evranex.com.utils;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System.IO;
using System.Windows.Media;
using evranex.com.magic.vm.externalComponents;
namespace evranex.com.magic.vm
{
    public partial class ExploreProductResourcesManager
    {
        /// <summary>
        /// Delivers pending reply data to the reader once both required replies are in. Each
        /// response method name and data string are stored in pairs and are cleared to empty
        /// strings once they are sent, so a non-empty pair means that reply is still pending. When
        /// learner sync and teacher-submission sync are both on and only one reply has arrived,
        /// none of the branches below apply and the UI stays blocked until a later call finds both
        /// replies.
        /// </summary>
        private void SendProductResourcesData()
        {
            // After one delivery in this pass, any reply that arrives later is thrown away instead
            // of being sent a second time.
            if (_bProductResourcesDataSent)
            {
                ProductResourcesDataResponseMethod = string.Empty;
                _strProductResourcesData = string.Empty;

                ProductResourcesTeacherSubmissionDataResponseMethod = string.Empty;
                _strProductResourcesTecherSubmissionData = string.Empty;

                return;
            }

            // Read-only mode never counts the user as a learner, so the learner-only conditions
            // below are false there.
            bool bUserTypeLeraner = false;

            if (!Config.ReadOnlyMode)
            {
                // The three account types accepted here match the check in SyncProductResources,
                // and both checks must stay in step.
                bUserTypeLeraner = LoginVM.Instance.UserTypeInJSON.Equals("LEARNER") || LoginVM.Instance.UserTypeInJSON.Equals("IND_LEARNER") || LoginVM.Instance.UserTypeInJSON.Equals("IND_USER");
            }

            // Both replies are present, so they go out together in one call, product data first.
            if (!string.IsNullOrEmpty(ProductResourcesDataResponseMethod) && !string.IsNullOrEmpty(_strProductResourcesData)
                && !string.IsNullOrEmpty(ProductResourcesTeacherSubmissionDataResponseMethod) && !string.IsNullOrEmpty(_strProductResourcesTecherSubmissionData))
            {
                InvokeEventWithProductResourcesData();
                UnblockReaderUI(false);
                return;
            }
            else if (!(bUserTypeLeraner && Config.SyncProductResources))
            {
                if (!string.IsNullOrEmpty(ProductResourcesTeacherSubmissionDataResponseMethod) && !string.IsNullOrEmpty(_strProductResourcesTecherSubmissionData))
                {
                    InvokeEventWithTeacherSubmissionData();
                    UnblockReaderUI(false);
                    return;
                }
            }

            // The product reply can go out alone only when teacher-submission sync is off, because
            // otherwise a second reply is still expected.
            if (!string.IsNullOrEmpty(ProductResourcesDataResponseMethod) && !string.IsNullOrEmpty(_strProductResourcesData) && !Config.SyncProductResourcesTeacherSubmission)
            {
                if (InvokeReaderMethodWithProductResourceData != null)
                {
                    ReaderResponseEventArgs eve = new ReaderResponseEventArgs();
                    eve.Data = _strProductResourcesData;
                    eve.ResponseFunction = ProductResourcesDataResponseMethod;
                    InvokeReaderMethodWithProductResourceData(this, eve);

                    ProductResourcesDataResponseMethod = string.Empty;
                    _strProductResourcesData = string.Empty;

                    // The flag is set only when a subscriber actually received the data; with no
                    // subscriber the data stays pending, but the UI is still unblocked.
                    _bProductResourcesDataSent = true;
                }
                UnblockReaderUI(false);
                return;
            }
            else if (!(bUserTypeLeraner && Config.SyncProductResources))
            {
                if (!Config.SyncProductResourcesTeacherSubmission)
                {
                    UnblockReaderUI(false);
                }
            }

        }

        /// <summary>
        /// Sends the teacher-submission reply alone, then clears its pending pair and marks the
        /// pass as delivered. Nothing happens when the reader has no subscriber.
        /// </summary>
        private void InvokeEventWithTeacherSubmissionData()
        {
            if (InvokeReaderMethodWithProductResourceData != null)
            {
                ReaderResponseEventArgs eve = new ReaderResponseEventArgs();
                eve.Data = _strProductResourcesTecherSubmissionData;
                eve.ResponseFunction = ProductResourcesTeacherSubmissionDataResponseMethod;
                InvokeReaderMethodWithProductResourceData(this, eve);

                ProductResourcesTeacherSubmissionDataResponseMethod = string.Empty;
                _strProductResourcesTecherSubmissionData = string.Empty;

                _bProductResourcesDataSent = true;
            }
        }

        /// <summary>
        /// Sends both replies to the reader through one event args object. Data and
        /// ResponseFunction are overwritten between the two calls, so a subscriber must use them
        /// during its call and not keep the object for later.
        /// </summary>
        private void InvokeEventWithProductResourcesData()
        {
            if (InvokeReaderMethodWithProductResourceData != null)
            {
                ReaderResponseEventArgs eve = new ReaderResponseEventArgs();
                eve.Data = _strProductResourcesData;
                eve.ResponseFunction = ProductResourcesDataResponseMethod;
                InvokeReaderMethodWithProductResourceData(this, eve);

                // The product pair is cleared before the second send, so a re-entrant call to
                // SendProductResourcesData during the second callback does not see it as pending.
                ProductResourcesDataResponseMethod = string.Empty;
                _strProductResourcesData = string.Empty;

                eve.Data = _strProductResourcesTecherSubmissionData;
                eve.ResponseFunction = ProductResourcesTeacherSubmissionDataResponseMethod;
                InvokeReaderMethodWithProductResourceData(this, eve);

                ProductResourcesTeacherSubmissionDataResponseMethod = string.Empty;
                _strProductResourcesTecherSubmissionData = string.Empty;

                _bProductResourcesDataSent = true;
            }
        }

        #region Handling Microphone Recording

        /// <summary>
        /// Starts capturing from the default console capture device into a WAV file at strFilePath
        /// + strFileName. The two parts are joined with no separator, so strFilePath must end with
        /// one. Returns true once capture has started; on any failure it stops capture, logs the
        /// error and returns false.
        /// </summary>
        private bool OnStartRecordingAudio(string strFilePath, string strFileName)
        {
            bool bStatus = false;

            try
            {
                MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
                // Only active capture endpoints are listed; the default endpoint is then matched
                // by ID so the device comes from that list.
                MMDevice[] devices = enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToArray();
                MMDevice defaultDevice = enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Console);
                MMDevice outputDevice = devices.FirstOrDefault(c => c.ID == defaultDevice.ID);

                capture = new WasapiCapture(outputDevice);
                capture.ShareMode = AudioClientShareMode.Shared;
                // The format is set to 48 kHz, 16-bit, two channels, and the WAV writer below
                // takes the same format from capture.WaveFormat, so the file header matches the
                // bytes written.
                capture.WaveFormat = new WaveFormat(48000, 16, 2);

                // Each captured buffer is written to _objWaveFile by waveSource_DataAvailable, so
                // the writer must exist before StartRecording is called below.
                capture.DataAvailable += waveSource_DataAvailable;

                if (!string.IsNullOrEmpty(strFilePath))
                {
                    CommonUtil.CreateDirectory(strFilePath);
                }

                // The writer is created before recording starts; a failure here leaves capture set
                // up but not started, and the catch then calls stop on it.
                _objWaveFile = new WaveFileWriter(strFilePath + strFileName, capture.WaveFormat);

                capture.StartRecording();

                bStatus = true;
            }
            catch (Exception e)
            {
                OnStopRecordingAudio();
                HandleException.ExceptionLogging(Config.LogFile, "OnStartRecordingAudio() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            return bStatus;
        }

        /// <summary>
        /// Only asks the capture to stop. The device and the WAV writer are disposed in
        /// waveSource_RecordingStopped, not here, so the file stays open after this call.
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
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnStopRecordingAudio() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Flushing after every buffer keeps the file on disk up to date while recording continues,
        /// so its contents are complete up to the last buffer if the writer is never disposed.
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
        /// Stops capture, then disposes and clears both the capture device and the WAV writer,
        /// which closes the recording file. DeleteTempFiles calls it with null arguments because
        /// neither argument is used.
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

        #endregion Handling Microphone Recording

        #region Handling temp file for Audio recording

        /// <summary>
        /// Makes a numbered temp copy of every recording in the user's AudioRecordings folder for
        /// the product. The base folder is NFR under the common documents folder in read-only mode,
        /// or Config.ProductSessionDataPath otherwise. The folder is created first, so on a first
        /// run the copy step gets an empty listing and does nothing.
        /// </summary>
        private void CreateTempFiles(string strProductID)
        {
            string strPath = "";
            if (Config.ReadOnlyMode)
            {
                strPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\NFR\\";
            }
            else
            {
                strPath = Config.ProductSessionDataPath;
            }

            if (!Directory.Exists(strPath + strProductID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\"))
            {
                Directory.CreateDirectory(strPath + strProductID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\");
            }

            DirectoryInfo di = new DirectoryInfo(strPath + strProductID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\");
            FileInfo[] fileInfo = di.GetFiles();
            CopyFiles(fileInfo);
        }

        /// <summary>
        /// For each file whose name has no "_TempFile_", copies it to
        /// &lt;name&gt;_TempFile_&lt;n&gt;.wav. n is one more than the number on a matching temp
        /// file, and if several match, the one listed last wins. Example: with rec.wav and
        /// rec_TempFile_1.wav listed, the inner match "rec_TempFile_1" becomes "_TempFile_1", then
        /// "1", so totalCopiedFiles is 1 and the copy is rec_TempFile_2.wav. Copies made in this
        /// loop are not in the array, so they are not counted during the same call.
        /// </summary>
        private void CopyFiles(FileInfo[] objFileInfo)
        {
            foreach (FileInfo objFileInfoOutter in objFileInfo)
            {
                if (!Path.GetFileNameWithoutExtension(objFileInfoOutter.FullName).Contains("_TempFile_"))
                {
                    try
                    {
                        int totalCopiedFiles = 0;
                        foreach (FileInfo objFileInfoInner in objFileInfo)
                        {
                            bool blnContain = Path.GetFileNameWithoutExtension(objFileInfoInner.FullName).StartsWith(Path.GetFileNameWithoutExtension(objFileInfoOutter.FullName) + "_TempFile_", StringComparison.Ordinal);
                            if (blnContain)
                            {
                                // The number is found by removing the base name, the "_TempFile_"
                                // marker and any "wav" text; whatever is left must parse as an
                                // integer, or Convert.ToInt32 throws and this file is skipped and
                                // logged.
                                totalCopiedFiles = Convert.ToInt32(Path.GetFileNameWithoutExtension(objFileInfoInner.FullName).Replace(Path.GetFileNameWithoutExtension(objFileInfoOutter.FullName), "").Replace("_TempFile_", "").Replace("wav", ""));
                            }
                        }
                        // The target path is built by replacing ".wav" in the full path. Each file
                        // is copied inside its own try, so one failure does not stop the other
                        // copies.
                        File.Copy(objFileInfoOutter.FullName, objFileInfoOutter.FullName.Replace(".wav", "_TempFile_" + (++totalCopiedFiles) + ".wav"));
                    }
                    catch (Exception e)
                    {
                        HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : CreateTempFiles() " + e.Message, e.StackTrace, Config.WriteLog);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every file with "_TempFile_" in its name from the user's AudioRecordings folder
        /// under Config.ProductSessionDataPath. Original recordings are left in place. Each delete
        /// failure is logged and skipped, and an outer catch logs any other error.
        /// </summary>
        private void DeleteTempFiles(string strProductID)
        {
            try
            {
                if (Directory.Exists(Config.ProductSessionDataPath + strProductID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\"))
                {
                    // Recording is stopped and the WAV writer disposed first, which releases a
                    // file this loop might try to delete.
                    waveSource_RecordingStopped(null, null);
                    DirectoryInfo di = new DirectoryInfo(Config.ProductSessionDataPath + strProductID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\");
                    FileInfo[] fileInfo = di.GetFiles();

                    foreach (FileInfo objFileInfo in fileInfo)
                    {
                        if (Path.GetFileNameWithoutExtension(objFileInfo.FullName).Contains("_TempFile_"))
                        {
                            try
                            {
                                File.Delete(objFileInfo.FullName);
                            }
                            catch (Exception e)
                            {
                                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : DeleteTempFiles() " + e.Message, e.StackTrace, Config.WriteLog);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : DeleteTempFiles() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        #endregion Handling temp file for Audio recording

        #region Handling Product Resources

        /// <summary>
        /// Loads the product's resource rows for the current user from the local
        /// "AnnotationFilesData" table and queues them in _objHashtableToUploadResources. The keys
        /// are "1" to "n" in row order. Rows are read even when offline, but they are queued only
        /// when the network is available.
        /// </summary>
        private void CheckProductResources()
        {
            try
            {
                DataRowCollection collection = DatabaseManager.Instance.FetchProductResourceData(_strProductID, LoginVM.Instance.UserName, "false").Tables["AnnotationFilesData"].Rows;

                if (Network.IsAvailable)
                {
                    for (int i = 0; i < collection.Count; i++)
                    {
                        DataRow dataRow = collection[i];

                        ProductResource objProductResource = new ProductResource
                        {
                            UserID = dataRow["userID"].ToString().Trim(),
                            ProductID = dataRow["productID"].ToString().Trim(),
                            PageTitle = dataRow["pageTitle"].ToString().Trim(),
                            ActionType = dataRow["actionType"].ToString().Trim(),
                            ResourceType = dataRow["resourceType"].ToString().Trim(),
                            FileLocalPath = dataRow["fileLocalPath"].ToString().Trim(),
                            ObjectID = dataRow["objectID"].ToString().Trim()
                        };

                        // The keys start at "1" and must stay contiguous because
                        // UploadProductResources looks them up by index. This relies on the table
                        // being new and empty when this runs.
                        string strKey = (i + 1).ToString();
                        _objHashtableToUploadResources.Add(strKey, objProductResource);
                    }
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : CheckProductResources() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Queues teacher-submission resource rows like CheckProductResources does, but these also
        /// carry HotSpotID and a status from resourceStatus. The keys continue after the entries
        /// already queued: with three product rows queued, the first row here gets key "4".
        /// </summary>
        private void CheckProductResourcesTeacherSubmission()
        {
            try
            {
                DataRowCollection collection = DatabaseManager.Instance.FetchProductResourceTeacherSubmissionData(_strProductID, LoginVM.Instance.UserName, "false").Tables["AnnotationFilesDataTeacherSubmission"].Rows;

                if (Network.IsAvailable)
                {
                    for (int i = 0; i < collection.Count; i++)
                    {
                        DataRow dataRow = collection[i];

                        ProductResource objProductResource = new ProductResource
                        {
                            UserID = dataRow["userID"].ToString().Trim(),
                            ProductID = dataRow["productID"].ToString().Trim(),
                            PageTitle = dataRow["pageTitle"].ToString().Trim(),
                            ActionType = dataRow["actionType"].ToString().Trim(),
                            ResourceType = dataRow["resourceType"].ToString().Trim(),
                            FileLocalPath = dataRow["fileLocalPath"].ToString().Trim(),
                            ObjectID = dataRow["objectID"].ToString().Trim(),
                            HotSpotID = dataRow["HotSpotID"].ToString().Trim(),
                            Status = dataRow["resourceStatus"].ToString().Trim()
                        };

                        // The key comes from the current count and not from i, so this list
                        // appends after any product rows and keeps the keys contiguous.
                        string strKey = (_objHashtableToUploadResources.Count + 1).ToString();
                        _objHashtableToUploadResources.Add(strKey, objProductResource);
                    }
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : CheckProductResources() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Walks the queue by key "1" to Count and sends each entry to the delete or upload call
        /// depending on its ActionType, which is compared without regard to case. The total to
        /// upload and the uploaded counter are reset first; the per-resource calls are given the
        /// queue and the key.
        /// </summary>
        private void UploadProductResources()
        {
            this._iTotalProductResourcesUploaded = 0;
            this._iTotalProductResourcesToUpload = _objHashtableToUploadResources.Count;

            for (int i = 0; i < _iTotalProductResourcesToUpload; i++)
            {
                string strKey = (i + 1).ToString();

                // A missing key would make the cast give null and throw here, so the queue must
                // hold exactly the keys "1" to Count.
                if (((ProductResource)_objHashtableToUploadResources[strKey]).ActionType.ToUpper().Equals("DELETE"))
                {
                    DeleteProductResourceFromServer(_objHashtableToUploadResources, strKey);
                }
                else
                {
                    UploadProductResourceOnServer(_objHashtableToUploadResources, strKey);
                }
            }
        }

        /// <summary>
        /// Chooses what happens after the queue is built. Queued entries are uploaded if online.
        /// Otherwise, with a view model and a network, it requests either product resources or
        /// teacher-submission info, depending on bGerProductResources. With neither, it finishes
        /// locally. The requests use _objExploreProductViewModel.ID, so the caller must have stored
        /// the view model first.
        /// </summary>
        private void CheckForUplaodProcess(ExploreProductViewModel objProductVM, bool bGerProductResources)
        {
            if (_objHashtableToUploadResources.Count > 0 && Network.IsAvailable)
            {
                UploadProductResources();
            }
            else
            {
                if (objProductVM != null && Network.IsAvailable && bGerProductResources)
                {
                    ServiceManager.Instance.GetProductResourcesInfo(_objExploreProductViewModel.ID, LoginVM.Instance.Token);
                }
                else if (objProductVM != null && Network.IsAvailable && !bGerProductResources)
                {
                    ServiceManager.Instance.GetProductResourcesSubmitToTeacherInfo(_objExploreProductViewModel.ID, LoginVM.Instance.Token, LoginVM.Instance.UserName);
                }
                else
                {
                    // With no view model, the temp recording copies are removed and the UI is
                    // unblocked with true; with a view model, JSON is prepared and the UI is
                    // unblocked with false.
                    if (objProductVM == null)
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
            }
        }

        #endregion Handling Product Resources

        #region Play/Pause/Stop Audio

        /// <summary>
        /// Maps a playback action, in any letter case, to the status word sent back to the reader.
        /// Example: "Pause" gives "paused". Any other action gives an empty string, and a null
        /// action throws, which PlayPauseAudio catches and reports as a failure.
        /// </summary>
        private string ResponseMessage(string strAction)
        {
            string strResponseMessage = string.Empty;

            if (strAction.ToLower().Equals("play"))
            {
                strResponseMessage = "playing";
            }
            else if (strAction.ToLower().Equals("pause"))
            {
                strResponseMessage = "paused";
            }
            else if (strAction.ToLower().Equals("replay"))
            {
                strResponseMessage = "replaying";
            }
            else if (strAction.ToLower().Equals("stop"))
            {
                strResponseMessage = "stopped";
            }
            else if (strAction.ToLower().Equals("end"))
            {
                strResponseMessage = "ended";
            }
            else if (strAction.ToLower().Equals("reset"))
            {
                strResponseMessage = "reset";
            }
            else if (strAction.ToLower().Equals("stopcurrent"))
            {
                strResponseMessage = "stopcurrent";
            }

            return strResponseMessage;
        }

        /// <summary>
        /// Runs one playback action on the UI thread and, if strResponseFunction is set, reports
        /// the result to the reader. The reply is
        /// {"object":{"code":200,"diagMessage":"&lt;status&gt;"}} on success, or code 404 with
        /// "Failure" if anything threw. Dispatcher.Invoke waits for the action to finish, so the
        /// reply is sent after it has taken effect.
        /// </summary>
        private void PlayPauseAudio(string strFile, string strAction, string strResponseFunction)
        {
            bool bStatus = true;
            string strResponseMesage = string.Empty;

            try
            {
                strResponseMesage = ResponseMessage(strAction);

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(delegate
                {
                    switch (strAction.ToLower())
                    {
                        // "play" has no body and falls through to "reset", so both actions replace
                        // the current clip with strFile.
                        case "play":

                        case "reset":
                            {
                                HandlePlayAndResetCase(strFile);

                                break;
                            }

                        case "replay":
                            {
                                HandleReplayCase();

                                break;
                            }

                        case "pause":
                            {
                                HandlePauseCase();

                                break;
                            }

                        case "stop":
                        case "end":
                        case "stopcurrent":
                            {
                                if (objMediaPlayer != null)
                                {
                                    // The resource type is reset to 0 before stopping, so a later
                                    // MediaEnded cannot route a finished clip to either response
                                    // function.
                                    _iPlayAudioResourceType = 0;
                                    objMediaPlayer.Stop();
                                    // The handler is removed before Close so the closed player
                                    // cannot call OnPlayComplete.
                                    objMediaPlayer.MediaEnded -= background_MediaEnded;
                                    objMediaPlayer.Close();
                                    objMediaPlayer = null;
                                }

                                break;
                            }
                    }
                }
                ));
            }
            catch (Exception)
            {
                bStatus = false;
            }
            finally
            {
                if (!string.IsNullOrEmpty(strResponseFunction))
                {
                    if (InvokeReaderMethodWithProductResourceData != null)
                    {
                        ReaderResponseEventArgs se = new ReaderResponseEventArgs();
                        if (bStatus)
                        {
                            se.Data = "{\"object\":{\"code\":200,\"diagMessage\":\"" + strResponseMesage + "\"}}";
                        }
                        else
                        {
                            se.Data = "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\"}}";
                        }

                        se.ResponseFunction = strResponseFunction;
                        InvokeReaderMethodWithProductResourceData(this, se);
                    }
                }

                // These assignments only change the local parameters and have no effect on the
                // caller.
                strFile = string.Empty;
                strAction = string.Empty;
            }
        }

        /// <summary>
        /// Pausing removes the MediaEnded handler, and HandleReplayCase adds it back when playback
        /// resumes, so the handler stays attached at most once.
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
        /// Resumes the current player with no reload; it does nothing if no clip has been opened or
        /// after a stop.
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
        /// Closes and drops any current player, then opens strFile as a URI and plays it with a new
        /// player. An empty strFile only stops the old clip, and a string that is not a valid URI
        /// throws into PlayPauseAudio's failure reply.
        /// </summary>
        private void HandlePlayAndResetCase(string strFile)
        {
            if (objMediaPlayer != null)
            {
                objMediaPlayer.MediaEnded -= background_MediaEnded;
                objMediaPlayer.Close();
                objMediaPlayer = null;
            }

            if (!string.IsNullOrEmpty(strFile))
            {
                objMediaPlayer = new MediaPlayer();
                objMediaPlayer.Open(new Uri(strFile));
                objMediaPlayer.Play();
                objMediaPlayer.MediaEnded += background_MediaEnded;
            }
        }

        void background_MediaEnded(object sender, EventArgs e)
        {
            OnPlayComplete();
        }

        /// <summary>
        /// When a clip finishes, the "end" action is sent to the reader function for the current
        /// resource type: type 1 goes to sapphirePageLevelManipulateRecording and type 2 to
        /// sapphireSubmittedManipulateRecording. Any other type, including 0 after a stop, does
        /// nothing and leaves the player open.
        /// </summary>
        private void OnPlayComplete()
        {
            if (_iPlayAudioResourceType.Equals(1))
            {
                PlayPauseAudio("", "end", "sapphirePageLevelManipulateRecording");
            }
            else if (_iPlayAudioResourceType.Equals(2))
            {
                PlayPauseAudio("", "end", "sapphireSubmittedManipulateRecording");
            }
        }

        /// <summary>
        /// Recursively deletes the NFR folder under the common documents folder, which holds the
        /// read-only mode recordings. Errors are logged and not rethrown.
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
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : DeleteAudioFolder() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        #endregion Play/Pause/Stop Audio

        /// <summary>
        /// Entry point for syncing a product's resources, called with a view model to load a
        /// product or with null to close it. Read-only modes skip syncing and only clear the NFR
        /// folder. In other modes the method blocks the reader UI, builds the upload queue for the
        /// user's role and settings, then uploads, requests server data, or finishes locally. Any
        /// exception unblocks the UI through HandleExceptionAndUnblockReaderUI and is logged.
        /// </summary>
        public void SyncProductResources(string strProductID, ExploreProductViewModel objProductVM)
        {
            try
            {
                if (Config.ReadOnlyMode == true || Config.ReadOnlyModeDebug == true)
                {
                    // Closing in read-only mode unblocks the UI before the recordings folder is
                    // removed.
                    if (objProductVM == null)
                    {
                        UnblockReaderUI(true);

                        DeleteAudioFolder();

                        return;
                    }
                }

                if (Config.ReadOnlyMode == true || Config.ReadOnlyModeDebug == true)
                {
                    // Opening in read-only mode only stores the product ID and view model for
                    // later calls and clears old recordings; the UI is not blocked here.
                    if (objProductVM != null)
                    {
                        _strProductID = strProductID;
                        _objExploreProductViewModel = objProductVM;

                        DeleteAudioFolder();

                        return;
                    }
                }

                // Resetting the flag lets SendProductResourcesData deliver the replies for this
                // new pass.
                _bProductResourcesDataSent = false;

                BlockReaderUI();

                // A new queue is built on each pass, so keys always start again at "1".
                _objHashtableToUploadResources = new Hashtable();

                if ((LoginVM.Instance.UserTypeInJSON.Equals("LEARNER") || LoginVM.Instance.UserTypeInJSON.Equals("IND_LEARNER") || LoginVM.Instance.UserTypeInJSON.Equals("IND_USER")) && Config.SyncProductResources)
                {
                    _strProductID = strProductID;
                    _objExploreProductViewModel = objProductVM;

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
                    _objExploreProductViewModel = objProductVM;

                    CheckProductResourcesTeacherSubmission();
                    CheckForUplaodProcess(objProductVM, false);
                }
                else
                {
                    // With no sync enabled, closing removes the temp recording copies. It uses the
                    // product ID stored by an earlier call because _strProductID is not assigned
                    // on this path.
                    if (objProductVM == null)
                    {
                        DeleteTempFiles(_strProductID);
                        UnblockReaderUI(true);
                    }
                    else
                    {
                        _strProductID = strProductID;
                        _objExploreProductViewModel = objProductVM;

                        PrepareJSON();
                        UnblockReaderUI(false);
                    }
                }

                // The queue exists only for one pass. It is dropped here after
                // UploadProductResources has walked it and handed it to each per-resource call.
                _objHashtableToUploadResources = null;
            }
            catch (Exception e)
            {
                HandleExceptionAndUnblockReaderUI(objProductVM);
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : SyncProductResources() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// The reader UI is blocked only when at least one sync setting is on.
        /// </summary>
        private void BlockReaderUI()
        {
            if (Config.SyncProductResources || Config.SyncProductResourcesTeacherSubmission)
            {
                MReadManager.Instance.BlockReaderUI();
            }
        }

        /// <summary>
        /// Outside read-only mode, unblocks the reader after a failed sync. On close it first
        /// removes the temp recording copies and unblocks with true; on open it unblocks with
        /// false. In read-only mode it does nothing.
        /// </summary>
        private void HandleExceptionAndUnblockReaderUI(ExploreProductViewModel objProductVM)
        {
            if ((objProductVM == null) && !Config.ReadOnlyMode)
            {
                DeleteTempFiles(_strProductID);
                UnblockReaderUI(true);
            }
            else if ((objProductVM != null) && !Config.ReadOnlyMode)
            {
                UnblockReaderUI(false);
            }
        }
    }
}
