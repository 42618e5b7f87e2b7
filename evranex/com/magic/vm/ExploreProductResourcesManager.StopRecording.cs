/*
 * Stops an audio recording on request and files the take under a per-product recording folder.
 * StopRecording parses the JSON message and picks the folder: a shared Common Documents path in
 * read-only mode, otherwise a per-user session path. It then builds temp and final wav names, and
 * outside read-only mode it updates the database mapping. On save it replaces the final file with
 * the temp take. SendStopRecordingData reports the outcome whether or not a step threw.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using evranex.com.magic.model;
using evranex.com.utils;
using evranex.com.magic.config;
using evranex.com.magic.vm;
using System.IO;
using NAudio;
using NAudio.Wave;
using NAudio.CoreAudioApi;
using System.Data;
using System.Diagnostics;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;


using System.Net.NetworkInformation;

namespace evranex.com.magic.vm
{
    public partial class ExploreProductResourcesManager
    {

       


        public void StopRecording(string strData)
        {
            string strRecordingDir = string.Empty;
            string strTempFileNameWithExtn = string.Empty;
            string strFinalFileNameWithExtn = string.Empty;
            bool bMappingStatus = false;
            bool bIsRecordingStopped = false;
            string strHomeDir = string.Empty;
            // Dynamic, so members such as save, resourceType and pageTitle are resolved at run
            // time; a missing member throws and ends in the catch block.
            dynamic strMSG = null;
            try
            {
                strMSG = JsonConvert.DeserializeObject(strData);
                if (Config.ReadOnlyMode)
                {
                    strHomeDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\NFR\\";
                    strRecordingDir = strHomeDir + _objExploreProductViewModel.ID + "\\UserData\\AudioRecordings\\";
                }
                else
                {
                    strHomeDir = Config.ProductSessionDataPath;
                    strRecordingDir = strHomeDir + _objExploreProductViewModel.ID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\";
                }
                // The stop handler is called directly with null sender and arguments before any
                // file is named or copied.
                waveSource_RecordingStopped(null, null);
                // True means the take should be kept as the final file.
                bIsRecordingStopped = strMSG.save;
                // Type 1 is keyed by page title and type 2 by page title plus hotspot id; any
                // other value leaves both names empty and the mapping false.
                if (strMSG.resourceType.Value.Equals(1))
                {
                    // For pageTitle "Intro" and _iCount 3 this gives "Intro_TempFile_3.wav" and
                    // "Intro.wav".
                    strTempFileNameWithExtn = GetRecordingFileName(strRecordingDir, (string)(strMSG.pageTitle.ToString() + "_TempFile_" + _iCount + "." + "wav"));
                    strFinalFileNameWithExtn = GetRecordingFileName(strRecordingDir, (string)(strMSG.pageTitle.ToString() + "." + "wav"));
                    if (Config.ReadOnlyMode)
                    {
                        // Read-only mode never touches the database and counts the mapping as
                        // done, which also keeps the insert below from running.
                        bMappingStatus = true;
                    }
                    else
                    {
                        DataSet dset = DatabaseManager.Instance.FetchProductResources(LoginVM.Instance.UserName, _objExploreProductViewModel.ID, strMSG.objectID.ToString(), strMSG.pageTitle.ToString(), strMSG.resourceType.ToString());
                        bMappingStatus = this.UpdateProductResource(strMSG, dset);
                    }
                }
                else if (strMSG.resourceType.Value.Equals(2))
                {
                    // With hotspotId 7 the same inputs give "Intro-7_TempFile_3.wav" and
                    // "Intro-7.wav".
                    strTempFileNameWithExtn = GetRecordingFileName(strRecordingDir, (string)(strMSG.pageTitle.ToString() + "-" + strMSG.hotspotId.ToString() + "_TempFile_" + _iCount + "." + "wav"));
                    strFinalFileNameWithExtn = GetRecordingFileName(strRecordingDir, (string)(strMSG.pageTitle.ToString() + "-" + strMSG.hotspotId.ToString() + "." + "wav"));
                    if (Config.ReadOnlyMode)
                    {
                        bMappingStatus = true;
                    }
                    else
                    {
                        DataSet dset = DatabaseManager.Instance.FetchProductResourcesTeacherSubmission(LoginVM.Instance.UserName, _objExploreProductViewModel.ID, strMSG.objectID.ToString(), strMSG.hotspotId.ToString(), strMSG.pageTitle.ToString(), strMSG.resourceType.ToString());
                        bMappingStatus = this.UpdateProductResourceTeacherSubmission(strMSG, dset);
                    }
                }

                // A take to be saved replaces any earlier file under the final name; an unsaved
                // take leaves it as it was.
                if (bIsRecordingStopped)
                {
                    DeleteFile(strRecordingDir + strFinalFileNameWithExtn);
                    CopyFile(strRecordingDir + strTempFileNameWithExtn, strRecordingDir + strFinalFileNameWithExtn);
                }

                // A new row is inserted only for a saved take whose temp file exists and for which
                // no existing mapping was updated.
                if ((File.Exists(strRecordingDir + strTempFileNameWithExtn)) && (bIsRecordingStopped) && (!bMappingStatus) && (!Config.ReadOnlyMode))
                {
                    InsertProductData(strMSG, strRecordingDir, strFinalFileNameWithExtn);
                    bMappingStatus = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a rejected file name, is reported as an unmapped result.
                bMappingStatus = false;
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : StopRecording() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            finally
            {
                // strMSG is still null here if the JSON could not be parsed.
                SendStopRecordingData(bMappingStatus, bIsRecordingStopped, strMSG, strRecordingDir, strTempFileNameWithExtn);
            }
        }

        /// <summary>
        /// Rejects names whose resolved path leaves the folder, such as a title containing "..\\".
        /// Because the folder path ends in a backslash, a sibling like "AudioRecordingsX" fails the
        /// prefix test. A valid name is returned unchanged.
        /// </summary>
        private static string GetRecordingFileName(string strRecordingDir, string strFileName)
        {
            string strBaseDir = Path.GetFullPath(strRecordingDir);
            string strFullPath = Path.GetFullPath(strRecordingDir + strFileName);
            if (!strFullPath.StartsWith(strBaseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Recording file name is outside the recording folder.");
            }
            return strFileName;
        }

    }
}
