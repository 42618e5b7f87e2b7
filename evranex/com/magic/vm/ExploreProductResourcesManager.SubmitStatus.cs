/*
 * Marks a recorded audio resource as submitted at the reader's request. It parses the JSON request
 * and, for resource type 2, finds the hotspot's temp WAV recording in the user's AudioRecordings
 * folder and stores the status through DatabaseManager. The finally block then builds a JSON reply
 * whatever the outcome and raises InvokeReaderMethodWithProductResourceData with it.
 */
#region USING_DIRECTIVES

using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.utils;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.IO;
using System.Linq;
#endregion
namespace evranex.com.magic.vm
{
    public partial class ExploreProductResourcesManager
    {
        public void UpdateResourceSubmitStatus(String strData)
        {
            dynamic objJsonData = null;
            bool blnResult = false;
            String strResourceSourcePath = string.Empty;
            String strFileName = string.Empty;
            try
            { 
                objJsonData = JsonConvert.DeserializeObject(strData);

                // The folder is per product and then per user under the session data path; the
                // trailing backslash lets file names be appended directly.
                strResourceSourcePath = Config.ProductSessionDataPath + _objExploreProductViewModel.ID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\";

                if (objJsonData.resourceType.Value.Equals(2)){

                    DirectoryInfo objDirectory = new DirectoryInfo(strResourceSourcePath);
                    // Each matching file overwrites _iCount, so the last match in GetFiles order
                    // wins; with no match, the field keeps its earlier value.
                    foreach (FileInfo filteredFile in objDirectory.GetFiles())
                    {
                        if (objJsonData.resourceType.Value.Equals(2) && Path.GetFileNameWithoutExtension(filteredFile.FullName).Contains("_TempFile_")
                            && Path.GetFileNameWithoutExtension(filteredFile.FullName).StartsWith(objJsonData.pageTitle.ToString() + "-" + objJsonData.hotspotId.ToString() + "_TempFile_"))
                        {
                            // Strips the page-hotspot prefix and the marker to leave the number:
                            // for page "Intro", hotspot 5 and file Intro-5_TempFile_3.wav, the
                            // name becomes "_TempFile_3", then "3", so _iCount is 3. A non-numeric
                            // remainder makes Convert throw, which is handled in the catch.
                            _iCount = Convert.ToInt32((Path.GetFileNameWithoutExtension(filteredFile.FullName).Replace(
                                                            objJsonData.pageTitle.ToString() + "-" + objJsonData.hotspotId.ToString(), "").Replace("_TempFile_", "").Replace(Path.GetExtension(filteredFile.FullName), "")));
                        }
                    }

                    // Rebuilds the chosen recording's name, such as Intro-5_TempFile_3.wav, which
                    // the reply uses for the checksum and the path.
                    strFileName = objJsonData.pageTitle.ToString() + "-" + objJsonData.hotspotId.ToString() + "_TempFile_" + _iCount + "." + "wav";
                }
                if (objJsonData.resourceType.Value.Equals(2))
                {
                    // Only this database result sets success; the file lookup above does not.
                    blnResult = DatabaseManager.Instance.UpdateResourceSubmitStatus(LoginVM.Instance.UserName, _objExploreProductViewModel.ID, objJsonData.objectID.ToString(), objJsonData.hotspotId.ToString(), objJsonData.status.ToString());
                }
                
            }
            catch (Exception objEx)
            {
                // Any exception, including malformed request JSON, leads to the 202 "Unsaved"
                // reply.
                blnResult = false;
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : DeleteResourceFile() " + objEx.Message, objEx.StackTrace, Config.WriteLog);
            }
            finally
            {
                var handler = InvokeReaderMethodWithProductResourceData;
                if (handler != null)
                {
                    ReaderResponseEventArgs objReaderResponseEventArgs = new ReaderResponseEventArgs();
                    if (blnResult && objJsonData.resourceType.Value.Equals(2))
                    {
                        // Backslashes are doubled so the Windows path stays valid inside the JSON
                        // string, and the recording's MD5 lets the reader check the file.
                        objReaderResponseEventArgs.Data = "{\"object\":{\"code\":200,\"diagMessage\":\"Success\",\"pageLevelResponseSOList\":[{\"userName\":\"" + LoginVM.Instance.UserName + "\",\"checksum\":\"" + CommonUtil.CalculateMd5OfFile(strResourceSourcePath + strFileName) + "\",\"object_id\":" + objJsonData.objectID.ToString() + ",\"hotspotId\":" + objJsonData.hotspotId.ToString() + ",\"audioPath\":\"" + "file:///" + strResourceSourcePath.Replace("\\", "\\\\") + strFileName + "\",\"page_title\":\"" + objJsonData.pageTitle.ToString() + "\",\"product_id\":" + _objExploreProductViewModel.ID + "}]}}";
                    }
                    else if(!blnResult)
                    {
                        objReaderResponseEventArgs.Data = "{\"object\":{\"code\":202,\"diagMessage\":\"Unsaved\"}}";
                    }
                    else
                    {
                        objReaderResponseEventArgs.Data = "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\"}}";
                    }
                    // Echoes the request's responseFunction so the reader can route the reply to
                    // the function it named.
                    objReaderResponseEventArgs.ResponseFunction = objJsonData.responseFunction;
                    handler(this, objReaderResponseEventArgs);
                }
            }
        }
    }
}
