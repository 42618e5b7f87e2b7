/*
 * Presents a full-screen panel where the user records audio to one wav file under the user's data
 * folder, then plays, pauses, replays or deletes it, and submits it to a browser page as a base64
 * postMessage. A one-second System.Timers.Timer drives the shared counter: while
 * startRecordingGrid is visible each tick updates the recording clock, and while playRecordingGrid
 * is visible it moves the slider and elapsed label. Audio work is delegated to
 * ProductResourcesManager.Instance, whose UpdateRecordingView event resets the playback controls
 * when media ends. OpenViewInWindow must run before closing or submitting, because those paths
 * close the stored window.
 */
using CefSharp;
using CefSharp.WinForms;
using evranex.com.magic.config;
using evranex.com.magic.vm;
using evranex.com.utils;
using Newtonsoft.Json;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace evranex.com.magic.view
{
    /// <summary>
    /// The RecordingView.xaml code behind
    /// <para>
    /// <example>
    /// Collapsed visibility = "Hidden" :: Occupy space
    /// Collapsed visibility = "Colapsed" :: Do not occupy space
    /// </example>
    /// </para>
    /// </summary>
    public partial class RecordingView : UserControl
    {
        #region Data Members        
        Timer timer;
        Window window;
        int TimeLimit;
        IWinFormsWebBrowser Browser;
        bool CallFromSapphire;
        /// <summary>
        /// Built once when the view is created, so it uses the user name that LoginVM holds at that
        /// moment.
        /// </summary>
        string strFilePath = Config.ProductSessionDataPath + "UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\V2\\";
        /// <summary>
        /// Every recording, playback, delete and submit call uses strFilePath + strFileName, so a
        /// new recording targets the same file.
        /// </summary>
        string strFileName = "temp.wav";
        /// <summary>
        /// Starts at 1 so the first tick shows 00:01; every reset sets it back to 1, not 0.
        /// </summary>
        int counter = 1;
        #endregion

        #region Constructor 
        public RecordingView(int timeLimit, IWinFormsWebBrowser browser, bool callFromSapphire)
        {
            InitializeComponent();
            // Elapsed is raised on a thread-pool thread, which is why Timer_Elapsed marshals its
            // work to the UI dispatcher.
            timer = new Timer();
            timer.Interval = 1000;
            timer.Elapsed += Timer_Elapsed;
            TimeLimit = timeLimit;
            Browser = browser;
            CallFromSapphire = callFromSapphire;
            // Lets the manager reset the play and pause buttons, slider and counter when playback
            // ends.
            ProductResourcesManager.Instance.UpdateRecordingView += OnMediaEnd;
            // Must follow the CallFromSapphire assignment, since SetMargin reads it.
            SetMargin();

            #region Set Localized Text

            pauseTxtBlock.Text = CommonUtil.GetActualText("PLAYER_RECORDING_PAUSE_TEXT");
            startRecordingTxtBlock.Text = CommonUtil.GetActualText("READER_AUDIO_RECORDING_START_RECORDING_TEXT");
            playTxtBlock.Text = CommonUtil.GetActualText("READER_PLAYER_PLAY_RECORDING_TEXT");
            recordingTxtBlock.Text = CommonUtil.GetActualText("READER_RECORDING_TEXT");
            finishRecordingTxtBlock.Text = CommonUtil.GetActualText("RECORDER_FINISH_RECORDING");
            submitBtn.Content = CommonUtil.GetActualText("SUBMIT_BUTTON_TEXT");

            #endregion
        }
        #endregion

        #region Methods
        private void SetMargin()
        {
            // Margins change only while the course TOC is open; otherwise the XAML layout is kept.
            if (Config.IsCourseTocOpen)
            {
                if (CallFromSapphire)
                {
                    startRecordingGrid.Margin = new System.Windows.Thickness(500, 0, 0, 400);
                    playRecordingGrid.Margin = new System.Windows.Thickness(500, 60, 0, 400);
                }
                else
                {
                    startRecordingGrid.Margin = new System.Windows.Thickness(400, 0, 0, 500);
                    playRecordingGrid.Margin = new System.Windows.Thickness(400, 60, 0, 500);
                }
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Invoke runs the body on the UI thread, because these controls cannot be changed from
            // the timer thread.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(delegate ()
            {
                // With TimeLimit 60, ticks show 00:01 through 01:00; counter is then 61, so the
                // next tick calls OnFinishRecording, whichever grid is showing.
                if (counter == TimeLimit + 1)
                {
                    OnFinishRecording(null, null);
                }
                else
                {
                    if (startRecordingGrid.Visibility == Visibility.Visible)
                    {
                        // Post-increment shows the current second, then advances the counter for
                        // the next tick.
                        TimeSpan t = TimeSpan.FromSeconds(counter++);
                        timerLbl.Text = string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
                    }
                    else if (playRecordingGrid.Visibility == Visibility.Visible)
                    {
                        // Moves the slider one step per tick, against the Maximum set from the
                        // recording's duration in OnFinishRecording.
                        slider.Value = counter;
                        TimeSpan t = TimeSpan.FromSeconds(counter++);
                        lblElapsedTime.Text = string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
                    }
                }
            }));
        }

        /// <summary>
        /// Event triggered when media is ended.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMediaEnd(object sender, EventArgs e)
        {
            // Returns the playback controls to their not-playing state, so the next play starts
            // counting from 00:01.
            timer.Stop();
            playGrid.Visibility = Visibility.Visible;
            pauseGrid.Visibility = Visibility.Hidden;
            lblElapsedTime.Text = "00:00";
            slider.Value = 0;
            counter = 1;
        }

        /// <summary>
        /// Method to set view in a new window.
        /// </summary>
        /// <param name="view"></param>
        public void OpenViewInWindow(RecordingView view)
        {
            // A borderless, transparent, maximized window owned by the main window; it is kept in
            // the field so that OnCloseButtonClick can close it.
            window = new Window
            {
                Content = view,
                WindowState = WindowState.Maximized,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow,
                Background = Brushes.Transparent,
                MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight,
                ShowInTaskbar = false
            };
            window.Show();
        }

        /// <summary>
        /// Event triggered for start recording the user's voice.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStartRecording(object sender, MouseButtonEventArgs e)
        {
            // The buttons swap and the timer starts only when the manager reports that recording
            // started; on failure the view is left unchanged.
            if (ProductResourcesManager.Instance.StartRecordingFromAssessmentV2(strFilePath, strFileName))
            {
                startRecordingBtn.Visibility = Visibility.Hidden;
                finishRecordingBtn.Visibility = Visibility.Visible;
                timer.Start();
            }
        }

        /// <summary>
        /// Event triggered for finish the recording process for user's voice.
        /// <para>
        /// This event performs following tasks.
        /// </para>
        /// <para>
        /// 1)Stop the recording timer.
        /// </para>
        /// <para>
        /// 2)Updates the user interface while making requried changes in recording window for playing the recorded audio.
        /// </para>
        /// <para>
        /// 3)Invoke the method to generate the '.wav' audio file.
        /// </para>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFinishRecording(object sender, MouseButtonEventArgs e)
        {
            // Also called by the timer with null arguments when the time limit is reached.
            timer.Stop();
            counter = 1;
            startRecordingGrid.Visibility = Visibility.Hidden;
            playRecordingGrid.Visibility = Visibility.Visible;
            playGrid.Visibility = Visibility.Visible;
            pauseGrid.Visibility = Visibility.Hidden;
            // Copies the final recording time before any reset, so the player shows the recorded
            // length.
            lblDuration.Text = timerLbl.Text;
            lblElapsedTime.Text = "00:00";
            // Recording is stopped before the file's duration is read on the next line.
            ProductResourcesManager.Instance.StopRecordingFromAssessmentV2();
            slider.Maximum = ProductResourcesManager.Instance.FindAudioRecordingDuration(strFilePath +strFileName);
            slider.Value = 0;
        }

        /// <summary>
        /// Event for closing the audio recording window.        
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCloseButtonClick(object sender, MouseButtonEventArgs e)
        {
            // Stops the timer, any recording and any playback before the window is closed.
            timer.Stop();
            ProductResourcesManager.Instance.StopRecordingFromAssessmentV2();
            ProductResourcesManager.Instance.PlayPauseReplayStopAudioV2(strFilePath + strFileName, "stop");
            (window).Content = null;
            window.Close();
        }

        /// <summary>
        /// This Method handles the "Play Recording" functionality.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPlayRecording(object sender, MouseButtonEventArgs e)
        {
            try
            {
                timer.Start();
                bool result;
                // A zero position is treated as not yet started and sends "play"; any other
                // position sends "resume".
                if (ProductResourcesManager.Instance.GetediaPosition() == 0)
                {
                    //For first time play.
                    result = ProductResourcesManager.Instance.PlayPauseReplayStopAudioV2(strFilePath + strFileName, "play");
                }
                else
                {
                    //For play after pause.
                    result = ProductResourcesManager.Instance.PlayPauseReplayStopAudioV2(strFilePath + strFileName, "resume");
                }
                
                if (result)
                {
                    playGrid.Visibility = Visibility.Hidden;
                    pauseGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    // The timer started above is stopped again when the manager reports failure,
                    // so the clock does not run without audio.
                    timer.Stop();
                }
            }

            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "RecordingView.xaml.cs :: OnPlayRecording() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// This Method handles the "Pause Recording" functionality.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPauseRecording(object sender, MouseButtonEventArgs e)
        {
            // The timer and buttons change only when the pause succeeds.
            if (ProductResourcesManager.Instance.PlayPauseReplayStopAudioV2(strFilePath + strFileName, "pause"))
            {
                timer.Stop();
                playGrid.Visibility = Visibility.Visible;
                pauseGrid.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// This Method handles the "Replay Recording" functionality.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnReplayRecording(object sender, MouseButtonEventArgs e)
        {
            // Resets the elapsed label, slider and counter before sending "replay"; the manager's
            // result is not checked here.
            playGrid.Visibility = Visibility.Hidden;
            pauseGrid.Visibility = Visibility.Visible;
            lblElapsedTime.Text = "00:00";
            slider.Value = 0;
            counter = 1;
            timer.Start();
            ProductResourcesManager.Instance.PlayPauseReplayStopAudioV2(strFilePath + strFileName, "replay");
        }
        /// <summary>
        /// This Method handles the "Delete Recording" functionality.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDeleteRecording(object sender, MouseButtonEventArgs e)
        {
            // The timer stops even if the delete fails; the view returns to its start state only
            // after a successful delete.
            timer.Stop();
            if (ProductResourcesManager.Instance.DeleteAudioV2(strFilePath + strFileName))
            {
                OpenRecordingView();
            }
        }

        /// <summary>
        /// This Method handles the behavior of recording panel.
        /// </summary>
        private void OpenRecordingView()
        {
            // Resets the panel to its initial state: clock at 00:00, Start button shown and player
            // grid hidden.
            timer.Stop();
            counter = 1;
            slider.Value = 0;
            timerLbl.Text = "00:00";
            startRecordingBtn.Visibility = Visibility.Visible;
            finishRecordingBtn.Visibility = Visibility.Hidden;
            startRecordingGrid.Visibility = Visibility.Visible;
            playRecordingGrid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// This Method handles the"Submit" functionality.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSubmitClick(object sender, MouseButtonEventArgs e)
        {
            // Playback is stopped before the file's bytes are read.
            ProductResourcesManager.Instance.PlayPauseReplayStopAudioV2(strFilePath + strFileName, "stop");
            string Data = Convert.ToBase64String(ProductResourcesManager.Instance.GetBlobData(strFilePath + strFileName));
            // Builds a JavaScript object literal, not strict JSON: the type value is
            // single-quoted, the base64 data needs no escaping inside double quotes, and
            // JsonConvert.ToString quotes and escapes the user name.
            string message = "{\"type\":'recordedAudioDataHandler',\"data\":\"" + Data + "\", \"userName\":" + JsonConvert.ToString(LoginVM.Instance.UserName) + "}";
            // The window is closed before the message is posted.
            OnCloseButtonClick(null, null);
            if (CallFromSapphire)
            {
                // When CallFromSapphire is set, the message goes to the content window of the
                // element with id assessmentPlayer; otherwise it goes to the page's own window,
                // with target origin '*' in both cases.
                var iframe = "document.getElementById('assessmentPlayer')";
                Browser.ExecuteScriptAsync(iframe + ".contentWindow.postMessage(" + message + " ,'*')");
            }
            else
            {
                Browser.ExecuteScriptAsync("window.postMessage(" + message + " ,'*')");
            }
        }
        #endregion
    }
}
