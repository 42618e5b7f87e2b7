/*
 * Turns the result of stopping an audio recording into a JSON status string and raises
 * InvokeReaderMethodWithProductResourceData with it. A saved, successful recording gives code 200
 * with user, checksum, file URL and page details; an unsaved one gives 202; anything else gives
 * 404.
 */
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.utils;
using System;
using System.Speech.Recognition;
using System.Speech.Recognition.SrgsGrammar;
using System.Windows;
using System.Windows.Threading;


namespace evranex.com.magic.vm
{
    public partial class ExploreProductResourcesManager
    {
        void SendStopRecordingData(bool bSuccess, bool bSave, dynamic objDynamic, string strFilePath, string strFileNameTemp)
        {
            // With no handler attached, nothing is built and the file's MD5 is never computed.
            if (InvokeReaderMethodWithProductResourceData != null)
            {
                var objReaderResponseEventArgs = new ReaderResponseEventArgs();
                string strUserName = string.Empty;
                // In read-only mode the text "null" sits inside quotes in the JSON, not as a JSON
                // null.
                strUserName = Config.ReadOnlyMode ? "null" : LoginVM.Instance.UserName;

                // strFilePath and strFileNameTemp are joined with no separator added, and only
                // strFilePath gets its backslashes doubled for JSON, so C:\a\ becomes C:\\a\\.
                if (bSuccess == true && bSave == true && objDynamic.resourceType.Value.Equals(1))
                {
                    objReaderResponseEventArgs.Data = "{\"audio\":{\"code\":200,\"diagMessage\":\"Success\",\"pageLevelResponseSOList\":[{\"userName\":\"" + strUserName + "\",\"checksum\":\"" + CommonUtil.CalculateMd5OfFile(strFilePath + strFileNameTemp) + "\",\"object_id\":" + objDynamic.objectID.ToString() + ",\"audioPath\":\"" + "file:///" + strFilePath.Replace("\\", "\\\\") + strFileNameTemp + "\",\"page_title\":\"" + objDynamic.pageTitle.ToString() + "\",\"product_id\":" + _objExploreProductViewModel.ID + "}]}}";
                }
                else if (bSuccess == true && bSave == true && objDynamic.resourceType.Value.Equals(2))
                {
                    // Hotspot Audio
                    objReaderResponseEventArgs.Data = "{\"audio\":{\"code\":200,\"diagMessage\":\"Success\",\"pageLevelResponseSOList\":[{\"userName\":\"" + strUserName + "\",\"checksum\":\"" + CommonUtil.CalculateMd5OfFile(strFilePath + strFileNameTemp) + "\",\"object_id\":" + objDynamic.objectID.ToString() + ",\"hotspotId\":" + objDynamic.hotspotId.ToString() + ",\"audioPath\":\"" + "file:///" + strFilePath.Replace("\\", "\\\\") + strFileNameTemp + "\",\"page_title\":\"" + objDynamic.pageTitle.ToString() + "\",\"product_id\":" + _objExploreProductViewModel.ID + "}]}}";
                }
                else if (bSave == false)
                {
                    // Reached whenever bSave is false, even if bSuccess is false, because both
                    // branches above need bSave true.
                    objReaderResponseEventArgs.Data = "{\"audio\":{\"code\":202,\"diagMessage\":\"Unsaved\"}}";
                }
                else
                {
                    // Covers a saved but failed recording, and a successful save whose
                    // resourceType is neither 1 nor 2.
                    objReaderResponseEventArgs.Data = "{\"audio\":{\"code\":404,\"diagMessage\":\"Failure\"}}";
                }

                objReaderResponseEventArgs.ResponseFunction = objDynamic.responseFunction;

                InvokeReaderMethodWithProductResourceData(this, objReaderResponseEventArgs);
            }
        }
    }
}
