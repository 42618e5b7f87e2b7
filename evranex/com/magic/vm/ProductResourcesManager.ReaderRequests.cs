/*
 * Handles JSON requests from a reader front end that name a callback to answer on, and drives
 * audio playback through one shared WPF MediaPlayer field. The request methods parse the JSON
 * dynamically, store the callback name in a property and then call SendProductResourcesData,
 * logging failures instead of throwing. PlayPauseReplayStopAudioV2 runs its work on the
 * application dispatcher, creating, pausing, resuming or closing objMediaPlayer. HandleStopV2Case
 * and GetediaPosition read and clear the same field.
 */
using evranex.com.magic.model;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Media;
using System.Windows.Media;
using evranex.com.magic.config;
using evranex.com.utils;
using System.Windows;
using System.Windows.Threading;

namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        public void GetProductResourcesData(string strData)
        {
            try
            {
                // Parsing is dynamic, so a missing key only fails when used: without
                // responseFunction, ToString is called on null and the catch logs it.
                dynamic dynData = JsonConvert.DeserializeObject(strData);
                ProductResourcesDataResponseMethod = dynData.responseFunction.ToString();
                SendProductResourcesData();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : GetProductResourcesData() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void GetResourceTypeData(string strData)
        {
            try
            {
                dynamic dynData = JsonConvert.DeserializeObject(strData);
                // If resourceType is absent this is null and Equals throws, which the catch logs.
                string strResourceType = dynData.resourceType;
                // Only "1" and "2" store a callback. Any other value still sends data using
                // whatever callbacks were stored earlier.
                if (strResourceType.Equals("1"))
                {
                    ProductResourcesDataResponseMethod = dynData.responseFunction.ToString();
                }
                else if (strResourceType.Equals("2")) //TeacherSubmission
                {
                    ProductResourcesTeacherSubmissionDataResponseMethod = dynData.responseFunction.ToString();
                }
                SendProductResourcesData();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : GetProductResourcesData() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void PlayPauseReplayStopAudio(string strData)
        {
            // There is no try/catch here, so malformed JSON or a missing key reaches the caller.
            dynamic dynData = JsonConvert.DeserializeObject(strData);
            this._iPlayAudioResourceType = dynData.resourceType;
            PlayPauseAudio(dynData.file.Value.Replace("file:///", ""), dynData.action.Value, dynData.responseFunction.Value);
        }

        public bool PlayPauseReplayStopAudioV2(string strFile, string strAction)
        {
            bool success = false;
            try
            {
                // Invoke is synchronous, so success is set before the method returns, and the
                // player is created and used on the dispatcher thread.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => 
                {
                    String strReceivedActionLower = strAction.ToLower();
                    switch (strReceivedActionLower)
                    {
                        case "play":
                        case "replay":
                        case "reset":
                            {
                                // Dispose the existing media player
                                if (objMediaPlayer != null)
                                {
                                    // Unsubscribing and closing the old player first stops its
                                    // MediaEnded from firing after it has been replaced.
                                    objMediaPlayer.MediaEnded -= background_MediaEndedV2;
                                    objMediaPlayer.Close();
                                    objMediaPlayer = null;
                                }

                                // An empty file name leaves no player at all and returns false, so
                                // "play" with no file acts like a stop.
                                if (!string.IsNullOrEmpty(strFile))
                                {
                                    objMediaPlayer = new MediaPlayer();
                                    // A string that is not a valid URI throws here. The exception
                                    // passes out of Invoke and the method returns false, with the
                                    // old player already closed.
                                    objMediaPlayer.Open(new Uri(strFile));
                                    objMediaPlayer.Play();
                                    objMediaPlayer.MediaEnded += background_MediaEndedV2;
                                    success = true;
                                }
                                break;
                            }
                        case "resume":
                            {
                                if (objMediaPlayer != null)
                                {
                                    objMediaPlayer.Play();
                                    // Pause detaches the end handler and resume reattaches it, so
                                    // background_MediaEndedV2 runs only while audio is playing.
                                    objMediaPlayer.MediaEnded += background_MediaEndedV2;
                                    success = true;
                                }
                               
                                break;
                            }

                        case "pause":
                            {
                                if (objMediaPlayer != null)
                                {
                                    objMediaPlayer.Pause();
                                    objMediaPlayer.MediaEnded -= background_MediaEndedV2;
                                    success = true;
                                }
                               
                                break;
                            }
                        case "stop":
                        case "end":
                        case "stopcurrent":
                            {
                                success = HandleStopV2Case();
                                break;
                            }

                        // Unknown actions leave the player alone and return false.
                        default:
                            break;
                    }
                }));
               
            }
            catch (Exception)
            {
                // Any failure inside the dispatcher work, such as a null strAction, is reported as
                // false.
                success = false;
            }
            return success;
        }

        //Stop
        //1.if any existing media player,dispose it
        private bool HandleStopV2Case()
        {
            // Returns false when no player exists.
            bool success = false;
            if (objMediaPlayer != null)
            {
                objMediaPlayer.Stop();
                objMediaPlayer.MediaEnded -= background_MediaEndedV2;
                objMediaPlayer.Close();
                objMediaPlayer = null;
                success = true;
            }
            return success;
        }

        public int GetediaPosition()
        {
            if (objMediaPlayer != null)
            {
                // The cast truncates, so 12.9 seconds gives 12. Without a player the position is
                // 0.
                return (int)objMediaPlayer.Position.TotalSeconds;
            }
            return 0;
        }
    }
}
