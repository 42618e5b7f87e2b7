/*
 * Starts an audio recording for a page or a hotspot and gives it the next free number among the
 * temp files already in the offline build folder. StartRecording parses the JSON request, makes
 * sure the folder exists and scans its files to set the shared counter _iCount through GetCount.
 * It reuses the extension of a matching earlier file, then hands the folder and the new file name
 * to OnStartRecordingAudio. Whether it succeeds or fails, the finally block reports the outcome
 * through SendAudioRecordingData.
 */
using System;
using System.Linq;
using evranex.com.utils;
using evranex.com.magic.model;
using System.IO;
using evranex.com.magic.config;
using System.Net.NetworkInformation;
using System.Windows;

namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        public void StartRecording(string strData)
        {
            // _iCount is reset so that each call numbers its file only from the files found in
            // this scan.
            _iCount = 0;
            int count = 0;
            bool isSaveinProject = false;
            dynamic json_params = null;
            try
            {
                string previousResourceType = string.Empty;
                json_params = Newtonsoft.Json.JsonConvert.DeserializeObject(strData);
                string strAudioRecordingPath = GetPath();
                string strFilePathForNFROfflineBuild = GetstrFilePathForNFROfflineBuild(strAudioRecordingPath);
                if (!Directory.Exists(strFilePathForNFROfflineBuild))
                {
                    Directory.CreateDirectory(strFilePathForNFROfflineBuild);
                }
                DirectoryInfo audioDir = new DirectoryInfo(strFilePathForNFROfflineBuild);
                string strAudioFileInfo = string.Empty;
                foreach (var audio in audioDir.GetFiles())
                {

                    // For resourceType 1 the files that match start with "<pageTitle>_TempFile_";
                    // for resourceType 2 the hotspot id is placed after the title and a dash.
                    if (json_params.resourceType.Value.Equals(1) && Path.GetFileNameWithoutExtension(audio.FullName).StartsWith(json_params.pageTitle.ToString() + "_TempFile_", StringComparison.Ordinal))
                    {
                        previousResourceType = Path.GetExtension(audio.FullName);
                        // Removing the title and the marker leaves only the number, so
                        // "Intro_TempFile_3" gives 3; a suffix that is not a number throws here
                        // and ends in the catch.
                        count = Convert.ToInt32(Path.GetFileNameWithoutExtension(audio.FullName).Replace(json_params.pageTitle.ToString(), "").Replace("_TempFile_", "").Replace(Path.GetExtension(audio.FullName), ""));
                        _iCount = GetCount(count, _iCount);
                    }

                    else if (json_params.resourceType.Value.Equals(2) && Path.GetFileNameWithoutExtension(audio.FullName).StartsWith(json_params.pageTitle.ToString() + "-" + json_params.hotspotId.ToString() + "_TempFile_", StringComparison.Ordinal))
                    {
                        previousResourceType = Path.GetExtension(audio.FullName);
                        count = Convert.ToInt32(Path.GetFileNameWithoutExtension(audio.FullName).Replace(json_params.pageTitle.ToString() + "-" + json_params.hotspotId.ToString(), "").Replace("_TempFile_", "").Replace(Path.GetExtension(audio.FullName), ""));
                        _iCount = GetCount(count, _iCount);
                    }
                }

                // If no earlier file matched, the new recording gets a .wav extension.
                previousResourceType = string.IsNullOrEmpty(previousResourceType) ? ".wav" : previousResourceType;
                strAudioFileInfo = string.Empty;
                if (json_params.resourceType.Value.Equals(1))
                {
                    // The counter is raised before it is used, so if the scan leaves _iCount at 3
                    // the new file is named "Intro_TempFile_4.wav".
                    strAudioFileInfo = json_params.pageTitle.ToString() + "_TempFile_" + Convert.ToString(++_iCount) + previousResourceType;
                }
                else if (json_params.resourceType.Value.Equals(2))
                {
                    // Any resourceType other than 1 or 2 leaves the name empty.
                    strAudioFileInfo = json_params.pageTitle.ToString() + "-" + json_params.hotspotId.ToString() + "_TempFile_" + Convert.ToString(++_iCount) + previousResourceType;
                }

                isSaveinProject = OnStartRecordingAudio(strFilePathForNFROfflineBuild, strAudioFileInfo);
                // Returning from here still runs the finally block, so the result is reported on
                // success as well.
                return;
            }
            catch (Exception exception)
            {
                // Malformed JSON, a missing property or a failure to create the folder all lead
                // here, so the result reported is false.
                isSaveinProject = false;
                DisplayErrorMessage(exception);
                HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : SyncProductResources() " + exception.Message, exception.StackTrace, Config.WriteLog);
            }
            finally
            {
              // json_params is still null if the JSON could not be parsed.
              SendAudioRecordingData(isSaveinProject, json_params);
            }
        }
    }
}
