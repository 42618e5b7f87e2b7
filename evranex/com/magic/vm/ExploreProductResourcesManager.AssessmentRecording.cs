/**
 * @ExploreProductResourcesManager.cs
 *
 * @path vm/ 
 * @brief For Handling Storage of files in VIP
 * 
 */

using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.utils;
using Microsoft.Win32;
using Newtonsoft.Json;
using NAudio.Wave;
using Ionic.Zip;
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.IO.Compression;
using evranex.com.magic.model;
using System.Linq;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// To interact with resource files in disk
    /// </summary>
    public partial class ExploreProductResourcesManager
    {
        // Method return count based on student selection, to display number of question to student
        private int GetCount(int iCount, int _iCount)
        {
            // Returns the larger of the two counts, so the shown total never drops below the
            // student's selection: (3, 5) gives 5, (7, 5) gives 7, and equal inputs return that
            // value.
            if (iCount <= _iCount)
            {
                iCount = _iCount;
            }
            return iCount;
        }

        #region Methods
        /// <summary>
        /// Method is used to get File Path for NFR Offline Build
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        private string GetstrFilePathForNFROfflineBuild(string strPath)
        {
            string strFilePath = string.Empty;
            if (string.IsNullOrEmpty(LoginVM.Instance.UserName))
            {
                strFilePath = strPath + _objExploreProductViewModel.ID + "\\" + "UserData\\" + "AudioRecordings\\";
            }
            else
            {
                strFilePath = strPath + _objExploreProductViewModel.ID + "\\" + "UserData\\" + LoginVM.Instance.UserName + "\\" + "AudioRecordings\\";
            }

            return strFilePath;
        }

        /// <summary>
        /// Method is used to get path based on read mode
        /// </summary>
        /// <returns></returns>
        private string GetPath()
        {
            string strPath = string.Empty;

            // In read-only mode, files go under the machine-wide common documents folder in an NFR
            // subfolder. Otherwise they go to the per-session product data path.
            if (Config.ReadOnlyMode)
            {
                strPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\NFR\";
            }
            else
            {
                strPath = Config.ProductSessionDataPath;
            }

            return strPath;
        }
        #endregion

        private void DisplayErrorMessage(Exception ex)
        {
            // Only a message whose first space-delimited word is "BadDeviceId" shows the
            // microphone prompt. Any other exception produces no message here.
            if (ex.Message.Substring(0, ex.Message.IndexOf(" ", 0)) == "BadDeviceId")
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("MIC_NOT_DETECTED"));
            }
        }

        private void SendAudioRecordingData(bool bFlag, dynamic objDynamic)
        {
            // The event is copied to a local so the null check and the invocation use the same
            // handler list.
            EventHandler<ReaderResponseEventArgs> evtInvokeProductResourceData = InvokeReaderMethodWithProductResourceData;
            if (evtInvokeProductResourceData != null)
            {
                // bFlag selects either the 200 Success or the 404 Failure JSON text.
                // responseFunction from the request payload names the callback the reader will run
                // with that data.
                ReaderResponseEventArgs objReaderResponseEventArgs = new ReaderResponseEventArgs() { Data = (bFlag) ? "{\"object\":{\"code\":200,\"diagMessage\":\"Success\"}}" : "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\"}}", ResponseFunction = objDynamic.responseFunction };
                evtInvokeProductResourceData(this, objReaderResponseEventArgs);
            }
        }

        /// <summary>
        /// Method invokes when voice assessment invokes start recording
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public StringBuilder StartRecordingFromAssessment(String strData)
        {
            bool bResult = false;
            dynamic objDynamic = null;
            StringBuilder msgToSend = new StringBuilder();
            try
            {
                // strData must be JSON carrying a responseFunction member, which is echoed back in
                // the reply.
                objDynamic = JsonConvert.DeserializeObject(strData);
                // Unlike GetstrFilePathForNFROfflineBuild, this path always includes the user name
                // segment, even when it is empty.
                string strFolderPath = Config.ProductSessionDataPath + @"UserData\" + LoginVM.Instance.UserName + "\\AudioRecordings\\";
                // This fixed name matches the one StopRecordingFromAssessment reads back, so the
                // two calls must target the same file.
                string strFileName = "temp.wav";
                bResult = OnStartRecordingAudio(strFolderPath, strFileName);
            }
            catch (Exception ex)
            {
                bResult = false;
                // Any recording already started is stopped before the failure is reported.
                OnStopRecordingAudio();
                if (ex.Message.Substring(0, ex.Message.IndexOf(" ", 0)) == "BadDeviceId")
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("MIC_NOT_DETECTED"));
                }
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : StartRecordingFromAssessment() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            finally
            {
                // Running in finally means a reply is built on every path, including a failed
                // parse or a failed start.
                string objResult = (bResult) ? "{\"object\":{\"code\":200,\"diagMessage\":\"Success\"}}" : "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\"}}";
                // If deserialization failed, objDynamic is null and the callback name is empty, so
                // the reply begins with "(".
                msgToSend.Append((object)objDynamic?.responseFunction);
                msgToSend.Append("(");
                // Serializing a string yields a quoted, escaped JSON string literal. The callback
                // therefore receives the JSON as text, e.g. cb("{\"object\":{...}}"), rather than
                // as an object.
                msgToSend.Append(JsonConvert.SerializeObject(objResult));
                msgToSend.Append(")");
            }
            return msgToSend;
        }

        /// <summary>
        /// Method invokes when voice assessment invokes stop recording
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public StringBuilder StopRecordingFromAssessment(String strData)
        {
            bool bResult = false;
            string strBase64 = string.Empty;
            dynamic objDynamic = null;
            StringBuilder msgToSend = new StringBuilder();
            try
            {
                objDynamic = JsonConvert.DeserializeObject(strData);
                string strFolderPath = Config.ProductSessionDataPath + @"UserData\" + LoginVM.Instance.UserName + "\\AudioRecordings\\";
                string strFileName = "temp.wav";
                // The recording-stopped handler is called directly with null arguments to finish
                // the capture before the file is read.
                waveSource_RecordingStopped(null, null);
                // The whole WAV file is read into bytes and Base64-encoded, so the audio can be
                // embedded in the JSON reply.
                strBase64 = Convert.ToBase64String(GetBlobData(strFolderPath + strFileName));
                bResult = true;
            }
            catch (Exception ex)
            {
                bResult = false;
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : StopRecordigFromAssessment() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            finally
            {
                string objResult = string.Empty;
                if (bResult)
                {
                    // The Base64 alphabet contains no quotes or backslashes, so the audio data can
                    // be spliced into the JSON text without escaping.
                    objResult = "{\"object\":{\"code\":200,\"base64\":\"" + strBase64 + "\",\"diagMessage\":\"Success\"}}";
                }
                else
                {
                    objResult = "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\"}}";
                }
                // As in StartRecordingFromAssessment, the reply has the form callback(serialized
                // result) and is returned to the caller rather than raised through the event.
                msgToSend.Append((object)objDynamic?.responseFunction);
                msgToSend.Append("(");
                msgToSend.Append(JsonConvert.SerializeObject(objResult));
                msgToSend.Append(")");
            }
            return msgToSend;
        }
    }
}
