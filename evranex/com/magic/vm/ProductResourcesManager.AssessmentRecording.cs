/*
 * Starts and stops audio recording for an assessment popup in two styles. The first style takes a
 * JSON request and returns a callback-wrapped JSON status. The V2 style takes a path and name and
 * returns a plain bool. Starting goes through OnStartRecordingAudio. Stopping calls
 * waveSource_RecordingStopped directly. The JSON stop also reads the recorded file back as base64.
 * Both JSON methods build the same per-user path with the fixed name temp.wav, so a stop reads
 * whatever the last start wrote there.
 */
#region NameSpaces
using evranex.com.magic;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.utils;
using System;
using Newtonsoft.Json;
using System.Windows;
using System.Text;
using System.Speech.Recognition;
using System.Speech.Synthesis;
using NAudio.Wave;
using System.Web;
using Ionic.Zip;
using csecure;
using System.Windows.Controls;
#endregion

namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        /// <summary>
        /// Returns the larger of the two counts; for example, 3 and 5 gives 5, and equal values
        /// give that value.
        /// </summary>
        private int GetCount(int iCount, int _iCount)
        {
            return (iCount > _iCount) ? iCount : _iCount;
        }

        /// <summary>
        /// Raises the event only when a handler is attached, passing a 200 Success or 404 Failure
        /// payload chosen by bFlag. The request's responseFunction goes with it so the handler
        /// knows which callback to answer.
        /// </summary>
        private void SendAudioRecordingData(bool bFlag, dynamic objDynamic)
        {
            if (InvokeReaderMethodWithProductResourceData != null)
            {
                ReaderResponseEventArgs responseArgs = new ReaderResponseEventArgs()
                {
                    Data = (bFlag == true) ? "{\"object\":{\"code\":200,\"diagMessage\":\"Success\"}}" : "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\"}}",
                    ResponseFunction = objDynamic.responseFunction
                };
                InvokeReaderMethodWithProductResourceData(this, responseArgs);
            }
        }

        private void DisplayErrorMessage(Exception ex)
        {
            // Takes the message's first space-separated word; a message with no space gives -1 and
            // shows nothing.
            int iIndex = ex.Message.IndexOf(" ", 0);
            // Only a first word of exactly "BadDeviceId" (e.g. "BadDeviceId x") shows the
            // localized mic-not-detected message; other errors stay silent here.
            if (iIndex >= 0 && ex.Message.Substring(0, iIndex) == "BadDeviceId")
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("MIC_NOT_DETECTED"));
            }
        }

        private string GetstrFilePathForNFROfflineBuild(string strPath)
        {
            return (string.IsNullOrEmpty(LoginVM.Instance.UserName)) ? (strPath + _objProductViewModel.ID + "\\UserData\\" + "AudioRecordings\\") : (strPath + _objProductViewModel.ID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\");
        }

        /// <summary>
        /// Start Recording from Assessment popup
        /// </summary>
        public StringBuilder StartRecordingFromAssessment(string strData)
        {
            // Stays false unless recording actually starts, so any early exit reports Failure.
            bool bFlag = false;
            dynamic objDynamic = null;
            StringBuilder objJsonResponseData = new StringBuilder();
            try
            {
                // The request must be JSON carrying responseFunction, which the finally block
                // reads back.
                objDynamic = JsonConvert.DeserializeObject(strData);
                // This path and temp.wav must match what StopRecordingFromAssessment reads, so
                // each new recording targets the same file.
                string strFilePath = Config.ProductSessionDataPath + "UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\";
                string strFileName = "temp.wav";
                bFlag = OnStartRecordingAudio(strFilePath, strFileName);
            }
            catch (Exception ex)
            {
                bFlag = false;
                // Calls the stop routine before showing and logging the error.
                OnStopRecordingAudio();
                DisplayErrorMessage(ex);
                HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : StartRecordingFromAssessment() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            finally
            {
                // The reply is the callback name with the status JSON serialized again as a string
                // literal, e.g. cb("{\"object\":{...}}"), so the caller receives a string it must
                // parse.
                string strData1 = (bFlag == true) ? "{\"object\":{\"code\":200,\"diagMessage\":\"Success\"}}" : "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\"}}";
                objJsonResponseData.Append(objDynamic.responseFunction);
                objJsonResponseData.Append("(");
                objJsonResponseData.Append(JsonConvert.SerializeObject(strData1));
                objJsonResponseData.Append(")");
            }
            return objJsonResponseData;
        }

        /// <summary>
        /// Stop Recording from Assessment popup
        /// </summary>
        public StringBuilder StopRecordingFromAssessment(string strData)
        {
            bool bFlag = false;
            string strBase64Data = string.Empty;
            dynamic objDynamic = null;
            StringBuilder objJsonResponseData = new StringBuilder();
            try
            {
                objDynamic = JsonConvert.DeserializeObject(strData);
                string strFilePath = Config.ProductSessionDataPath + "UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\";
                string strFileName = "temp.wav";
                // Ends recording through the stopped handler with null sender and args before the
                // file is read, so the bytes read come after the stop.
                waveSource_RecordingStopped(null, null);
                // The recorded file's bytes are read and base64-encoded; a read failure falls to
                // the catch and reports 404.
                strBase64Data = Convert.ToBase64String(GetBlobData(strFilePath + strFileName));
                bFlag = true;
            }
            catch (Exception ex)
            {
                bFlag = false;
                HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : StopRecordigFromAssessment() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            finally
            {
                string strData1 = string.Empty;
                if (bFlag == true)
                {
                    // Base64 text has no quotes or backslashes, so it can be concatenated into the
                    // JSON text as is.
                    strData1 = "{\"object\":{\"code\":200,\"base64\":\"" + strBase64Data + "\",\"diagMessage\":\"Success\"}}";
                }
                else
                {
                    strData1 = "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\"}}";
                }
                objJsonResponseData.Append(objDynamic.responseFunction);
                objJsonResponseData.Append("(");
                objJsonResponseData.Append(JsonConvert.SerializeObject(strData1));
                objJsonResponseData.Append(")");
            }
            return objJsonResponseData;
        }

        /// <summary>
        /// Start Recording from Assessment popup
        /// </summary>
        public bool StartRecordingFromAssessmentV2(string strFilePath, string strFileName)
        {
            // Unlike the JSON version, the caller chooses path and name and gets only true or
            // false, with no callback envelope.
            bool bFlag = false;
            try
            {
                bFlag = OnStartRecordingAudio(strFilePath, strFileName);
            }
            catch (Exception ex)
            {
                OnStopRecordingAudio();
                DisplayErrorMessage(ex);
                HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : StartRecordingFromAssessmentV2() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return bFlag;
        }

        /// <summary>
        /// Stop Recording from Assessment popup
        /// </summary>
        public void StopRecordingFromAssessmentV2()
        {
            try
            {
                // Failures are only logged; the caller gets no result to check.
                waveSource_RecordingStopped(null, null);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : StopRecordingFromAssessmentV2() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
    }
}
