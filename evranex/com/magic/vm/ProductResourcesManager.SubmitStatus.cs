/*
 * Handles a JSON request to update the submit status of a product resource and answers it through
 * the InvokeReaderMethodWithProductResourceData event. For audio resources (resourceType 2) it
 * first works out the current temporary recording file name in the user's AudioRecordings folder.
 * It then asks DatabaseManager to update the status. In every case where a handler is attached, it
 * sends back a JSON reply.
 */
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.IO;
using System.Windows.Controls;
using evranex.com.magic.model;
using System.Data.Common;
using evranex.com.utils;
using System.Windows;
using evranex.com.magic.config;
using evranex.com.magic.events;


/// <summary>
/// This class is used to manage product resources
/// </summary>
namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        public void UpdateResourceSubmitStatus(string strData)
        {
            dynamic objResource = null;
            bool bIsFileDelted = false;
            string RecordingDirectoryPath = string.Empty;
            string FileName = string.Empty;
            try
            {
                // The request is read dynamically, so it must carry resourceType, pageTitle,
                // hotspotId, objectID, status and responseFunction.
                objResource = JsonConvert.DeserializeObject(strData);
                RecordingDirectoryPath = Config.ProductSessionDataPath +
                   _objProductViewModel.ID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\";
                if (objResource.resourceType.Value.Equals(2))
                {
                    DirectoryInfo RecordingDirectory = new DirectoryInfo(RecordingDirectoryPath);
                    foreach (FileInfo file in RecordingDirectory.GetFiles())
                    {
                        if (objResource.resourceType.Value.Equals(2) && Path.GetFileNameWithoutExtension(file.FullName).Contains("_TempFile_") &&
                            Path.GetFileNameWithoutExtension(file.FullName).StartsWith(objResource.pageTitle.ToString() + "-" + objResource.hotspotId.ToString() + "_TempFile_"))
                        {
                            // The file number comes from the name without its prefix and marker,
                            // for example pageTitle "Intro" and hotspotId 5 with
                            // "Intro-5_TempFile_3.wav" gives "_TempFile_3", then "3", then 3. When
                            // several files match, the last one enumerated wins. When none match,
                            // _iCount keeps its earlier value. A non-numeric remainder throws and
                            // is caught below.
                            _iCount = Convert.ToInt32(Path.GetFileNameWithoutExtension(file.FullName).Replace(objResource.pageTitle.ToString() + "-" + objResource.hotspotId.ToString(), "")
                                .Replace("_TempFile_", "").Replace(Path.GetExtension(file.FullName), ""));
                        }
                    }
                    // With the values above this builds "Intro-5_TempFile_3.wav", the file whose
                    // checksum and path go into the success reply.
                    FileName = objResource.pageTitle.ToString() + "-" + objResource.hotspotId.ToString() + "_TempFile_" + _iCount + "." + "wav";
                }
                if (objResource.resourceType.Value.Equals(2))
                {
                    // The database result alone decides whether the reply reports success. Other
                    // resource types leave the flag false.
                    bIsFileDelted = DatabaseManager.Instance.UpdateResourceSubmitStatus(
                       LoginVM.Instance.UserName, GetValidID(_objProductViewModel), objResource.objectID.ToString(), objResource.hotspotId.ToString(), objResource.status.ToString());
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing recording folder, leads to the "Unsaved" 202
                // reply.
                bIsFileDelted = false;
                HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : DeleteResourceFile() " + ex.Message,
                                        ex.StackTrace, Config.WriteLog);
            }
            finally
            {
                // The handler is copied to a local so that the null check and the call use the
                // same delegate.
                EventHandler<ReaderResponseEventArgs> responseCallback = InvokeReaderMethodWithProductResourceData;
                if (responseCallback != null)
                {
                    ReaderResponseEventArgs args = new ReaderResponseEventArgs();
                    if (bIsFileDelted == true && objResource.resourceType.Value.Equals(2))
                    {
                        args.Data = "{\"object\":{\"code\":200,\"diagMessage\":\"Success\",\"pageLevelResponseSOList\":[{\"userName\":\"" + LoginVM.Instance.UserName + "\",\"checksum\":\"" + CommonUtil.CalculateMd5OfFile(RecordingDirectoryPath + FileName) + "\",\"object_id\":" + objResource.objectID.ToString() + ",\"hotspotId\":" + objResource.hotspotId.ToString() + ",\"audioPath\":\"" + "file:///" + RecordingDirectoryPath.Replace("\\", "\\\\") + FileName + "\",\"page_title\":\"" + objResource.pageTitle.ToString() + "\",\"product_id\":" + GetValidID(_objProductViewModel) + "}]}}";
                    }
                    else if (bIsFileDelted == false)
                    {
                        args.Data = "{\"object\":{\"code\":202,\"diagMessage\":\"Unsaved\"}}";
                    }
                    else
                    {
                        args.Data = "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\"}}";
                    }
                    // The request's responseFunction is echoed back so the reader knows which
                    // callback receives this reply.
                    args.ResponseFunction = objResource.responseFunction;

                    responseCallback(this, args);
                }
            }
        }

    }
}
