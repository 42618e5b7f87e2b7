/*
 * Backs a WPF view that records a voice note to a WAV file with NAudio and plays recorded or
 * attached audio with a MediaPlayer. OnStartRecordingAudio opens a WaveIn source and a
 * WaveFileWriter, waveSource_DataAvailable writes each buffer, and OnStopRecordingAudio together
 * with the RecordingStopped handler ends recording and disposes both. Playback runs through
 * PlayAudio on the UI dispatcher, sharing the background player and a DispatcherTimer that shows
 * the elapsed position. Remote attachments are first downloaded into the user's attachments
 * folder. The visibility flags choose which grid and buttons the view shows, and _bAttachedAudio
 * keeps the attach button off while an existing attachment plays.
 */
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using NAudio.Wave;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace evranex.com.magic.vm
{
    public class RecordAudioVM : ObservableObject
    {
        #region Public Event(s)

        /// <summary>
        /// Raised by OnAttachAudio with the path in _strAudioFile; nothing is raised when there are
        /// no subscribers.
        /// </summary>
        public event EventHandler<AttachAudioEventArgs> AttachAudio;

        #endregion

        #region Public Properties

        /// <summary>
        /// One shared instance, created on first access.
        /// </summary>
        public static RecordAudioVM Instance
        {
            get { return _objInstance ?? (_objInstance = new RecordAudioVM()); }
        }

        public bool ShowAnimation
        {
            get { return _bShowAnimation; }
            set
            {
                _bShowAnimation = value;
                RaisePropertyChanged("ShowAnimation");
            }
        }

        public string CurrentProcess
        {
            get { return _strCurrentProcess; }
            set
            {
                _strCurrentProcess = value;
                RaisePropertyChanged("CurrentProcess");
            }
        }

        /// <summary>
        /// Reset to 0 when recording starts, when stopping a recording fails, and by
        /// ResetRecorderView.
        /// </summary>
        public int TimeElapsedInRecording
        {
            get { return _iTimeElapsedInRecording; }
            set
            {
                _iTimeElapsedInRecording = value;
                RaisePropertyChanged("TimeElapsedInRecording");
            }
        }

        /// <summary>
        /// Holds text in the form "hh : mm : ss", written by PlayTimer and reset to "00 : 00 : 00"
        /// when playback stops.
        /// </summary>
        public string TimeElapsedInPlaying
        {
            get { return _iTimeElapsedInPlaying; }
            set
            {
                _iTimeElapsedInPlaying = value;
                RaisePropertyChanged("TimeElapsedInPlaying");
            }
        }

        public bool StartRecordingVisibility
        {
            get { return _bStartRecordingVisibility; }
            set
            {
                _bStartRecordingVisibility = value;
                RaisePropertyChanged("StartRecordingVisibility");
            }
        }

        public bool RecordAudioGridVisibility
        {
            get { return _bRecordAudioGridVisibility; }
            set
            {
                _bRecordAudioGridVisibility = value;
                RaisePropertyChanged("RecordAudioGridVisibility");
            }
        }

        public bool PlayAudioGridVisibility
        {
            get { return _bPlayAudioGridVisibility; }
            set
            {
                _bPlayAudioGridVisibility = value;
                RaisePropertyChanged("PlayAudioGridVisibility");
            }
        }

        public bool ReplayAudioVisibility
        {
            get { return _bReplayAudioVisibility; }
            set
            {
                _bReplayAudioVisibility = value;
                RaisePropertyChanged("ReplayAudioVisibility");
            }
        }

        public bool PlayAudioVisibility
        {
            get { return _bPlayAudioVisibility; }
            set
            {
                _bPlayAudioVisibility = value;
                RaisePropertyChanged("PlayAudioVisibility");
            }
        }

        public bool StopAudioVisibility
        {
            get { return _bStopAudioVisibility; }
            set
            {
                _bStopAudioVisibility = value;
                RaisePropertyChanged("StopAudioVisibility");
            }
        }

        public bool Recording
        {
            get { return _bRecording; }
            set
            {
                _bRecording = value;
                RaisePropertyChanged("Recording");
            }
        }

        /// <summary>
        /// The playback handlers turn this back on only when _bAttachedAudio is false, so an
        /// attachment being played cannot be attached again.
        /// </summary>
        public bool AttachAudioEnability
        {
            get { return _bAttachAudioEnability; }
            set
            {
                _bAttachAudioEnability = value;
                RaisePropertyChanged("AttachAudioEnability");
            }
        }

        /// <summary>
        /// Set to the new WAV path when recording starts; playing an attached file does not change
        /// it.
        /// </summary>
        public string AudioFilePath { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Only e.BytesRecorded bytes of the buffer hold audio. Flushing after each write keeps the
        /// file on disk current while recording goes on.
        /// </summary>
        private void waveSource_DataAvailable(object sender, WaveInEventArgs e)
        {
            if (_objWaveFile != null)
            {
                _objWaveFile.Write(e.Buffer, 0, e.BytesRecorded);
                _objWaveFile.Flush();
            }
        }

        private void waveSource_RecordingStopped(object sender, StoppedEventArgs e)
        {
            // Switches the view to the player even when the device stops on its own, then releases
            // the source and closes the WAV file.
            OnStopRecordingAudio();

            if (_objWaveInSource != null)
            {
                _objWaveInSource.Dispose();
                _objWaveInSource = null;
            }

            if (_objWaveFile != null)
            {
                _objWaveFile.Dispose();
                _objWaveFile = null;
            }
        }

        /// <summary>
        /// Each call builds a new ThreadRecordAudio and a thread that runs its Recording method. A
        /// ThreadStateException from Start is swallowed, so audio capture, which is already
        /// running, goes on.
        /// </summary>
        private void StartAudioRecordingThread()
        {
            _objThreadRecordAudio = new ThreadRecordAudio();
            _objThread = new Thread(_objThreadRecordAudio.Recording);
            try
            {
                _objThread.Start();
            }
            catch (ThreadStateException)
            {
            }
        }

        /// <summary>
        /// The field is cleared so the next recording starts a fresh thread. The thread is told to
        /// stop and ends by itself within a second (Thread.Abort is not supported on .NET), so it
        /// cannot count into a recording started meanwhile. Any exception is ignored.
        /// </summary>
        private void StopAudioRecordingThread()
        {
            try
            {
                if (_objThread != null)
                {
                    _objThreadRecordAudio.Stopped = true;
                    _objThread = null;
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnPlayComplete()
        {
            PlayAudioVisibility = false;
            ReplayAudioVisibility = true;
            StopAudioVisibility = false;
            // A finished attachment keeps attach disabled; a finished fresh recording enables it.
            if (!_bAttachedAudio)
                AttachAudioEnability = true;
            PlayAudio("stop");
        }

        private void PlayAudio(string strAction)
        {
            // Invoke runs the body on the UI dispatcher and waits for it, because the MediaPlayer
            // and the bound properties belong to that thread. Actions are matched in lower case,
            // and any other string does nothing.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                switch (strAction.ToLower())
                {
                    case "play":
                        CurrentProcess = strAction.ToLower();
                        // "play" creates a new player on _strAudioFile each time. "replay" and
                        // "pause" reuse background, so they rely on an earlier play.
                        background = new MediaPlayer();
                        background.Open(new System.Uri(_strAudioFile));
                        background.Play();
                        StopPauseAudioPlayTimer(strAction.ToLower());
                        background.MediaEnded += background_MediaEnded;
                        break;
                    case "replay":
                        CurrentProcess = strAction.ToLower();
                        background.Play();
                        StopPauseAudioPlayTimer(strAction.ToLower());
                        background.MediaEnded += background_MediaEnded;
                        break;
                    case "pause":
                        CurrentProcess = strAction.ToLower();
                        background.Pause();
                        StopPauseAudioPlayTimer(strAction.ToLower());
                        break;
                    case "stop":
                        background.Stop();
                        CurrentProcess = string.Empty;
                        StopPauseAudioPlayTimer(strAction.ToLower());
                        break;
                }
            }));
        }

        private void background_MediaEnded(object sender, EventArgs e)
        {
            OnPlayComplete();
        }

        private void StartDownload(string strServerPath, string strAudioFileName)
        {
            try
            {
                ShowAnimation = true;
                // The handlers go on the one shared client on every call; DownloadCompleted
                // removes both, so a later download does not receive them twice.
                _objDownloadClient.DownloadProgressChanged += DownloadProgressChanged;
                _objDownloadClient.DownloadCompleted += DownloadCompleted;
                _objDownloadClient.ProgressUpdateFrequency = global::model.com.magic.model.DownloadFileAsyncExtended.UpdateFrequency.OnEveryPercentInterval;
                if (!Directory.Exists(_strUserDirectory))
                    CommonUtil.CreateDirectory(_strUserDirectory);
                // The file is saved under the user's attachments folder with the name taken from
                // the URL, so PlayAttachedAudio finds it locally next time.
                _strAudioFile = _strUserDirectory + @"\" + strAudioFileName;
                var objDownloadParams = new DownloadParams
                {
                    Uri = new Uri(strServerPath),
                    Path = _strAudioFile, 
                    ExtraInfo = strAudioFileName
                };
                _objDownloadClient.DowloadFileAsync(strServerPath, _strAudioFile, objDownloadParams, false);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "StartDownload() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void DownloadProgressChanged(object sender, global::model.com.magic.model.FileDownloadProgressChangedEventArgs e)
        {
            try
            {
                // Expects e.UserToken to be a DownloadParams and records the byte totals in it; a
                // different token type throws and is only logged.
                var objDownloadParams = (DownloadParams)e.UserToken;
                objDownloadParams.TotalByte = e.TotalBytesToReceive;
                objDownloadParams.ReceivedByte = e.BytesReceived;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DownloadProgressChanged() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void DownloadCompleted(object sender, global::model.com.magic.model.FileDownloadCompletedEventArgs e)
        {
            try
            {
                _objDownloadClient.DownloadProgressChanged -= DownloadProgressChanged;
                _objDownloadClient.DownloadCompleted -= DownloadCompleted;
                ShowAnimation = false;
                // Plays the file at _strAudioFile, which StartDownload set to the download target.
                PlayAudio("play");
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DownloadCompleted() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void PlayTimer(object sender, EventArgs e)
        {
            // Each part is padded to two digits. A position of 1 h 5 min 30 s gives "01 : 05 :
            // 30"; 12 hours stays "12".
            string strHrs = (background.Position.Hours > 9) ? background.Position.Hours.ToString() : "0" + background.Position.Hours.ToString();
            string strMins = (background.Position.Minutes > 9) ? background.Position.Minutes.ToString() : "0" + background.Position.Minutes.ToString();
            string strSecs = (background.Position.Seconds > 9) ? background.Position.Seconds.ToString() : "0" + background.Position.Seconds.ToString();
            TimeElapsedInPlaying = strHrs + " : " + strMins + " : " + strSecs;
        }

        private void StopPauseAudioPlayTimer(string strAction)
        {
            switch (strAction.ToLower())
            {
                case "play":
                case "replay":
                    // The timer is reused when it already exists, or created on first play.
                    if (_dtPlayAudioTimer == null)
                        _dtPlayAudioTimer = new DispatcherTimer();
                    else
                        _dtPlayAudioTimer.Stop();
                    // An interval of zero.
                    _dtPlayAudioTimer.Interval = new TimeSpan(0, 0, 0);
                    _dtPlayAudioTimer.Tick += PlayTimer;
                    _dtPlayAudioTimer.Start();
                    break;
                // Pause stops and drops the timer but keeps the last displayed time; stop and any
                // other action also reset it to zeros.
                case "pause":
                    if (_dtPlayAudioTimer != null)
                        _dtPlayAudioTimer.Stop();
                    _dtPlayAudioTimer = null;
                    break;
                default:
                    if (_dtPlayAudioTimer != null)
                        _dtPlayAudioTimer.Stop();
                    _dtPlayAudioTimer = null;
                    TimeElapsedInPlaying = "00 : 00 : 00"; 
                    break;
            }
        }

        public void OnPlayAudio()
        {
            try
            {
                // Playing hides play and replay, shows stop and disables attaching until playback
                // ends or is stopped.
                PlayAudioVisibility = false;
                ReplayAudioVisibility = false;
                StopAudioVisibility = true;
                AttachAudioEnability = false;
                ShowAnimation = false;
                PlayAudio("play");
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnPlayAudio() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void OnStopAudio()
        {
            try
            {
                // Stop and pause switch the view the same way, showing replay and enabling attach
                // unless an attachment is playing; only the action passed to PlayAudio differs.
                ReplayAudioVisibility = true;
                StopAudioVisibility = false;
                ShowAnimation = false;
                if (!_bAttachedAudio)
                    AttachAudioEnability = true;
                PlayAudio("stop");
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnStopAudio() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void OnPauseAudio()
        {
            try
            {
                ReplayAudioVisibility = true;
                StopAudioVisibility = false;
                ShowAnimation = false;
                if (!_bAttachedAudio)
                    AttachAudioEnability = true;
                PlayAudio("pause");
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnPauseAudio() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void OnReplayAudio()
        {
            try
            {
                // Replay resumes the existing player rather than reopening the file.
                ReplayAudioVisibility = false;
                StopAudioVisibility = true;
                AttachAudioEnability = false;
                ShowAnimation = false;
                PlayAudio("replay");
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnReplayAudio() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void OnStartRecordingAudio()
        {
            try
            {
                CurrentProcess = "record";
                TimeElapsedInRecording = 0;
                _objWaveInSource = new WaveIn();
                // 44.1 kHz, one channel; NAudio's two-argument WaveFormat is 16-bit PCM.
                _objWaveInSource.WaveFormat = new WaveFormat(44100, 1);
                _objWaveInSource.DataAvailable += waveSource_DataAvailable;
                _objWaveInSource.RecordingStopped += waveSource_RecordingStopped;
                _strUserDirectory = Config.AttachmentsFolder + LoginVM.Instance.UserName;
                if (!Directory.Exists(_strUserDirectory))
                    CommonUtil.CreateDirectory(_strUserDirectory);
                // The name is built from "ASGN-" plus the assignment ID stored by ShowRecorder,
                // and from the user name.
                string strFileName = CommonUtil.CreateFileName("ASGN-" + _strAssignemtnID, LoginVM.Instance.UserName, CommonUtil.ConcatenateString(".", "wav"));
                _strAudioFile = _strUserDirectory + @"\" + strFileName;
                // The writer is opened before StartRecording, so the first DataAvailable buffer
                // already has a file to go to.
                _objWaveFile = new WaveFileWriter(_strAudioFile, _objWaveInSource.WaveFormat);
                _objWaveInSource.StartRecording();
                RecordAudioGridVisibility = true;
                PlayAudioGridVisibility = false;
                StartRecordingVisibility = true;
                AudioFilePath = _strAudioFile;
                StartAudioRecordingThread();
            }
            catch (Exception ex)
            {
                // OnStopRecordingAudio switches to the player grid, so the grid that was showing
                // before the failure is captured here and restored.
                bool bRecordingViewPresent = RecordAudioGridVisibility;
                OnStopRecordingAudio();
                if (bRecordingViewPresent)
                {
                    RecordAudioGridVisibility = true;
                    PlayAudioGridVisibility = false;
                }
                else
                {
                    RecordAudioGridVisibility = false;
                    PlayAudioGridVisibility = true;
                }
                Recording = false;
                // Compares the text before the first space of the message with "BadDeviceId" to
                // tell the user no microphone was found.
                if (ex.Message.Substring(0, ex.Message.IndexOf(" ", 0)) == "BadDeviceId")
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("MIC_NOT_DETECTED"));

                HandleException.ExceptionLogging(Config.LogFile, "OnStartRecordingAudio() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void OnStopRecordingAudio(){
            OnStopRecordingAudio(false);
        }

        /// <summary>
        /// The flag only adds the maximum-duration message; the state reset is the same either way.
        /// </summary>
        public void OnStopRecordingAudio(bool bRecordingStoppedForcefully)
        {
            try
            {
                PlayAudioVisibility = true;
                ReplayAudioVisibility = false;
                StopAudioVisibility = false;
                ShowAnimation = false;
                // A new recording is not an existing attachment, so attaching is enabled.
                _bAttachedAudio = false;
                AttachAudioEnability = true;
                StartRecordingVisibility = false;
                RecordAudioGridVisibility = false;
                PlayAudioGridVisibility = true;
                // NAudio raises RecordingStopped after this call. Its handler calls this method
                // again and then disposes the source and the writer.
                _objWaveInSource.StopRecording();
                if (bRecordingStoppedForcefully)
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ID_ATTACHMENT_MAX_DURATION_ERROR_MSG"));
                CurrentProcess = string.Empty;
                StopAudioRecordingThread();
            }
            catch (Exception ex)
            {
                // Reached, for example, when no source exists because recording never started; the
                // flags set before the failing call stay as they are.
                TimeElapsedInRecording = 0;
                CurrentProcess = string.Empty;
                HandleException.ExceptionLogging(Config.LogFile, "OnStopRecordingAudio() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void OnAttachAudio()
        {
            try
            {
                // Passes the path in _strAudioFile, which is the last recording or the last
                // downloaded or remote attachment.
                if (AttachAudio != null)
                {
                    var _objAttachAudioEventArgs = new AttachAudioEventArgs();
                    _objAttachAudioEventArgs.AudioPath = _strAudioFile;
                    AttachAudio(this, _objAttachAudioEventArgs);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnAttachAudio() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void ShowPlayer()
        {
            RecordAudioGridVisibility = false;
            PlayAudioGridVisibility = true;
            ShowAnimation = false;
        }

        /// <summary>
        /// The ID is used only in the file name of the next recording.
        /// </summary>
        public void ShowRecorder(string strAssignmentID)
        {
            _strAssignemtnID = strAssignmentID;
            RecordAudioGridVisibility = true;
            PlayAudioGridVisibility = false;
            ShowAnimation = false;
        }

        public void PlayAttachedAudio(string strAudioFilePath)
        {
            try
            {
                RecordAudioGridVisibility = false;
                PlayAudioGridVisibility = true;
                PlayAudioVisibility = false;
                ReplayAudioVisibility = false;
                StopAudioVisibility = true;
                AttachAudioEnability = false;
                ShowAnimation = false;
                // Marks the audio as an existing attachment, so the stop, pause and end handlers
                // keep attach disabled.
                _bAttachedAudio = true;
                if (strAudioFilePath.Contains("http://") || strAudioFilePath.Contains("https://"))
                {
                    // The file name is the last segment after '/': a path ending in
                    // /media/clip.wav gives "clip.wav".
                    string[] strFile = strAudioFilePath.Split('/');
                    string strAudioFileName = strFile[strFile.Length - 1];
                    _strUserDirectory = Config.AttachmentsFolder + LoginVM.Instance.UserName;
                    _strAudioFile = _strUserDirectory + @"\" + strAudioFileName;
                    // A copy already in the user's folder plays at once; otherwise the file is
                    // downloaded first, and DownloadCompleted plays it.
                    if (File.Exists(_strAudioFile))
                    {
                        CurrentProcess = "play";
                        background = new MediaPlayer();
                        background.Open(new System.Uri(_strAudioFile));
                        background.Play();
                        background.MediaEnded += background_MediaEnded;
                        StopPauseAudioPlayTimer("play");
                    }
                    else
                    {
                        StartDownload(strAudioFilePath, strAudioFileName);
                    }
                }
                else
                {
                    // A local path plays directly and leaves _strAudioFile unchanged.
                    CurrentProcess = "play";
                    background = new MediaPlayer();
                    background.Open(new System.Uri(strAudioFilePath));
                    background.Play();
                    background.MediaEnded += background_MediaEnded;
                    StopPauseAudioPlayTimer("play");
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PlayAttachedAudio() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void ResetRecorderView()
        {
            try
            {
                RecordAudioGridVisibility = false;
                PlayAudioGridVisibility = false;
                PlayAudioVisibility = false;
                ReplayAudioVisibility = false;
                StopAudioVisibility = true;
                AttachAudioEnability = false;
                _bAttachedAudio = false;
                ShowAnimation = false;
                TimeElapsedInRecording = 0;
                // Detaching MediaEnded stops a player that is still running from switching the
                // reset view to the replay state when it ends.
                if (background != null)
                    background.MediaEnded -= background_MediaEnded;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ResetRecorderView() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        #endregion

        #region Private Properties
        private static RecordAudioVM _objInstance;
        /// <summary>
        /// NAudio capture source; created per recording and set to null once recording stops.
        /// </summary>
        private WaveIn _objWaveInSource;
        /// <summary>
        /// Open WAV writer for the current recording; null outside a recording, which makes
        /// DataAvailable skip writing.
        /// </summary>
        private WaveFileWriter _objWaveFile;
        private Thread _objThread;
        private ThreadRecordAudio _objThreadRecordAudio;
        private int _iTimeElapsedInRecording;
        /// <summary>
        /// Holds formatted elapsed text, not a number.
        /// </summary>
        private string _iTimeElapsedInPlaying;
        private string _strAssignemtnID;
        private bool _bShowAnimation;
        private bool _bStartRecordingVisibility;
        private bool _bRecordAudioGridVisibility;
        private bool _bPlayAudioGridVisibility;
        private bool _bPlayAudioVisibility;
        private bool _bStopAudioVisibility;
        private bool _bAttachAudioEnability;
        private bool _bReplayAudioVisibility;
        private bool _bRecording;
        /// <summary>
        /// True while the audio being played is an existing attachment rather than a fresh
        /// recording.
        /// </summary>
        private bool _bAttachedAudio;
        /// <summary>
        /// One client serves all downloads; handlers are attached per download and removed on
        /// completion.
        /// </summary>
        private readonly global::model.com.magic.model.DownloadFileAsyncExtended _objDownloadClient = new global::model.com.magic.model.DownloadFileAsyncExtended();
        private DispatcherTimer _dtPlayAudioTimer;
        private string _strUserDirectory = string.Empty;
        private string _strAudioFile = string.Empty;
        private string _strCurrentProcess = string.Empty;
        /// <summary>
        /// Player shared by all playback actions; a new one replaces it on each play.
        /// </summary>
        private MediaPlayer background;
        #endregion
    }
}
