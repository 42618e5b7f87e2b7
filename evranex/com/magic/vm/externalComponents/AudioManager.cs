/*
 * Opens an audio product by building the local path of its encrypted file, decrypting it on a
 * worker thread, and then opening the configured audio player page through
 * AnalyticsEnabledInternalBrowserManager on the UI thread. While this runs, a please-wait popup is
 * shown and five header items are hidden. Their earlier visibility is saved first. If decryption
 * or opening throws, the exception is swallowed, the popup is cleared and the saved visibilities
 * are put back. Before the player page opens, AudioPath is set to a file URL of the decrypted
 * file.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using evranex.com.magic.vm;
using evranex.com.utils;
using evranex.com.magic.vm.Analytics;

namespace evranex.com.magic.vm.externalComponents
{
    public class AudioManager
    {
        #region Data

        /// <summary>
        /// Holds the single instance, which is created on the first read of Instance; the private
        /// constructor throws if one already exists.
        /// </summary>
        private static AudioManager _objInstance = null;

        #endregion

        #region CTOR

        private AudioManager()
        {
            //don't allow external call. if the global instance is already created, throw exception
            if (_objInstance != null)
            {
                throw new InvalidOperationException("AudioManager can only be instantiated once. Please use Instance property for reference.");
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the global single AudioManager instance.
        /// </summary>
        public static AudioManager Instance
        {
            get
            {
                //create an instance only if required.
                if (_objInstance == null)
                {
                    _objInstance = new AudioManager();
                }
                return _objInstance;
            }
        }

        public string AudioPath { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the product with the given ID.
        /// </summary>
        public void Open(string strProductID, string strProductName, string strKey,bool bRedownloaded)
        {
            // The path is ProductLocalFilePath, the product ID, "/", the ID again, then the
            // extension joined after MagicStrings.FULLSTOP; for ID "12" this gives the root
            // followed by 12/12 and the extension.
            StringBuilder sbProductPath = new StringBuilder();
            sbProductPath.Append(magic.config.Config.ProductLocalFilePath);
            sbProductPath.Append(strProductID);
            sbProductPath.Append("/");
            sbProductPath.Append(strProductID);

            // The comparison is case-insensitive because of ToLower: a Windows name of "xp"
            // selects the ogg file and every other name selects mp3, so the product folder must
            // hold the file in that format.
            if (CommonUtil.GetWindowsName().ToLower() == "xp")
                sbProductPath.Append(CommonUtil.ConcatenateString(MagicStrings.FULLSTOP, "ogg"));
            else
                sbProductPath.Append(CommonUtil.ConcatenateString(MagicStrings.FULLSTOP, "mp3"));


            // The popup is raised on the calling thread before the worker starts; it is cleared
            // only through the dispatcher, on success or in the catch.
            PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText(MagicStrings.PLEASE_WAIT_MSG);
            PopupViewModel.Instance.DisplayMessagePopup = true;
            PopupViewModel.Instance.ShowAnimation = true;

            // These values are copied into locals before being set false below, so that the catch
            // block can restore the state from before this call and not the hidden state.
            var bAssessmentVisible = magic.config.ComponentVisibilityManager.Instance.AssessmentButtonVisibility;
            var bSyncVisible = magic.config.ComponentVisibilityManager.Instance.SyncVisibility;
            var bAssignmentVisible = magic.config.ComponentVisibilityManager.Instance.AssignmentButtonVisibility;
            var bNotificationVisible = magic.config.ComponentVisibilityManager.Instance.NotificationVisibility;
            var bTeacherNotificationVisible = magic.config.ComponentVisibilityManager.Instance.TeacherNotificationVisibility;
            Thread thread = new Thread(delegate()
            {
              try
              {
                // A fixed half-second pause before decryption begins.
                Thread.Sleep(500);

                // Decryption runs off the UI thread; any exception it throws goes to the catch
                // below, and the player is not opened.
                string audioPath = SecurityVM.Instance.CreateDecryptedFile(sbProductPath.ToString(), strKey,bRedownloaded);
                AudioPath = "file:///" + audioPath.Replace("\\", "/");

                StringBuilder sbAudioPageURL = new StringBuilder();
                sbAudioPageURL.Append("file:///");
                sbAudioPageURL.Append(magic.config.Config.AudioPlayerPath);

                // Invoke runs the delegate synchronously on the UI thread, because Open changes
                // view-model state; an exception thrown inside it is rethrown here on the worker
                // and also reaches the catch.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                    {
                        // Verbs.Heard is the verb reported with the time spent once another
                        // component type is shown.
                        AnalyticsEnabledInternalBrowserManager.Instance.Open(sbAudioPageURL.ToString(), strProductID, strProductName, magic.enums.ProductType.AUDIO,Verbs.Heard);
                        PopupViewModel.Instance.DisplayMessagePopup = false;

                    }));
              }
              catch (Exception)
              {
                // The exception itself is discarded, and the user sees only the popup close and
                // the header items return.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                    {
                        PopupViewModel.Instance.DisplayMessagePopup = false;
                        magic.config.ComponentVisibilityManager.Instance.AssessmentButtonVisibility = bAssessmentVisible;
                        magic.config.ComponentVisibilityManager.Instance.SyncVisibility = bSyncVisible;
                        magic.config.ComponentVisibilityManager.Instance.AssignmentButtonVisibility = bAssignmentVisible;
                        magic.config.ComponentVisibilityManager.Instance.NotificationVisibility = bNotificationVisible;
                        magic.config.ComponentVisibilityManager.Instance.TeacherNotificationVisibility = bTeacherNotificationVisible;
                    }));
              }

            });
            // These header items are hidden on the calling thread before the worker starts, and
            // this method shows them again only if opening the audio fails.
            magic.config.ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
            magic.config.ComponentVisibilityManager.Instance.SyncVisibility = false;
            magic.config.ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
            magic.config.ComponentVisibilityManager.Instance.NotificationVisibility = false;
            magic.config.ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;
            // The thread starts only after the items are hidden, so a fast failure cannot restore
            // them and then have them hidden again.
            thread.Start();

        }

        #endregion
    }
}
