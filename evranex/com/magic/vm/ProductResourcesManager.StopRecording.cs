/*
 * Ends an audio recording for a page or hotspot described by the JSON in strData. It picks the
 * recordings folder, checks that the file names stay inside it and, outside read-only mode,
 * updates the matching resource record. When saving, it copies the temporary take over the saved
 * file and inserts a record if none was updated. The finally block reports the outcome through
 * SendStopRecordingData even when a step throws.
 */
using System;
using System.Data;
using NAudio.Wave;
using System.IO;
using System.Speech.Recognition;
using NAudio.Codecs;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.utils;

namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        public void StopRecording(string strData)
        {
            string fullPath = string.Empty;
            string fileName = string.Empty;
            string fileName_Out = string.Empty;

            bool status = false;
            bool isFileUploadedToCloud = false;
            string tempFilePath = string.Empty;
            dynamic objJSONResult = null;

            try
            {
                objJSONResult = JsonConvert.DeserializeObject(strData);

                if (Config.ReadOnlyMode == true)
                {
                    // Read-only mode keeps recordings under the shared Documents NFR folder with
                    // no user segment. Otherwise they go in a per-user folder under the session
                    // data path.
                    tempFilePath = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) + "\\NFR\\";
                    fullPath = tempFilePath + _objProductViewModel.ID + "\\UserData\\AudioRecordings\\";
                }
                else
                {
                    tempFilePath = Config.ProductSessionDataPath;
                    fullPath = tempFilePath + _objProductViewModel.ID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\";
                }

                // Calls the stop handler directly, so that handler has to accept a null sender and
                // null arguments.
                waveSource_RecordingStopped(null, null);

                // The page's save flag decides whether the take replaces the saved file and whether
                // a missing record is inserted.
                status = (objJSONResult.save);

                // Type 1 names files after the page title. For pageTitle "Intro" and _iCount 3,
                // the take is "Intro_TempFile_3.wav" and the saved file is "Intro.wav".
                if (objJSONResult.resourceType.Value.Equals(1))
                {
                    fileName = (objJSONResult.pageTitle.ToString() + "_TempFile_" + _iCount) + "." + "wav";

                    fileName_Out = (objJSONResult.pageTitle.ToString() + "." + "wav");

                    // Both names are checked before any file is touched. If either is rejected,
                    // control goes to the catch block, nothing is copied and the result is
                    // reported as not uploaded.
                    EnsureRecordingPathInFolder(fullPath, fileName);
                    EnsureRecordingPathInFolder(fullPath, fileName_Out);

                    if (Config.ReadOnlyMode == true)
                    {
                        // Read-only mode has no database step, so marking this true keeps the
                        // insert below from running.
                        isFileUploadedToCloud = true;
                    }
                    else
                    {
                        DataSet resourceData = DatabaseManager.Instance.FetchProductResources(LoginVM.Instance.UserName, GetValidID(_objProductViewModel), objJSONResult.objectID.ToString(), objJSONResult.pageTitle.ToString(), objJSONResult.resourceType.ToString());

                        // A false result lets the insert step below add a new record when the take
                        // is saved.
                        isFileUploadedToCloud = UpdateProductResource(objJSONResult, resourceData);
                    }
                }
                else if (objJSONResult.resourceType.Value.Equals(2))
                {
                    // Type 2 adds the hotspot id. Hotspot "h1" on "Intro" gives
                    // "Intro-h1_TempFile_3.wav" and "Intro-h1.wav".
                    fileName = (objJSONResult.pageTitle.ToString() + "-" + objJSONResult.hotspotId.ToString() + "_TempFile_" + _iCount) + "." + "wav";

                    fileName_Out = (objJSONResult.pageTitle.ToString() + "-" + objJSONResult.hotspotId.ToString() + "." + "wav");

                    EnsureRecordingPathInFolder(fullPath, fileName);
                    EnsureRecordingPathInFolder(fullPath, fileName_Out);

                    if (Config.ReadOnlyMode == true)
                    {
                        isFileUploadedToCloud = true;
                    }
                    else
                    {
                        DataSet resourceData = DatabaseManager.Instance.FetchProductResourcesTeacherSubmission(LoginVM.Instance.UserName, GetValidID(_objProductViewModel), objJSONResult.objectID.ToString(), objJSONResult.hotspotId.ToString(), objJSONResult.pageTitle.ToString(), objJSONResult.resourceType.ToString());

                        isFileUploadedToCloud = UpdateProductResourceTeacherSubmission(objJSONResult, resourceData);
                    }
                }

                // A take to be saved replaces the output file; an unsaved take leaves it as it was.
                if (status == true)
                {
                    DeleteFile(fullPath + fileName_Out);

                    CopyFile(fullPath + fileName, fullPath + fileName_Out);
                }


                // The non-short-circuit & evaluates every operand. The insert runs only when the
                // temp file exists, the take is saved, no record was updated and the app is not in
                // read-only mode.
                if (File.Exists(fullPath + fileName) & status == true & isFileUploadedToCloud == false & Config.ReadOnlyMode == false)
                {
                    InsertProductData(objJSONResult, fullPath, fileName_Out);
                    isFileUploadedToCloud = true;

                }


            }
            catch (Exception ex)
            {
                isFileUploadedToCloud = false;
                HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : StopRecording() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            finally
            {
                // If parsing failed, objJSONResult is still null here and status is false.
                SendStopRecordingData(isFileUploadedToCloud, status, objJSONResult, fullPath, fileName);
            }

        }

        /// <summary>
        /// Compares resolved full paths, so a name containing ".." is rejected. With folder C:\R\
        /// and name "..\x.wav", the target becomes C:\x.wav, which does not start with C:\R\. The
        /// prefix comparison ignores case.
        /// </summary>
        private static void EnsureRecordingPathInFolder(string folder, string name)
        {
            string basePath = Path.GetFullPath(folder);
            string targetPath = Path.GetFullPath(folder + name);
            if (!targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Recording file name resolves outside the recordings folder.");
            }
        }




    }
}
