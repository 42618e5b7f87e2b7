/*
 * Builds a JSON status string for the end of an audio recording and raises the reader event with
 * it. A successful save reports code 200 with the user name, the saved file's MD5 checksum, object
 * id, page title, product id and file URL. Resource type 2 also adds the hotspot id.
 */
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.utils;
using System;

namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        private void SendStopRecordingData(bool bSuccess, bool bSave, dynamic objDynamic, string strFilePath, string strFileNameTemp)
        {
            // Nothing is built or sent when no handler is attached.
            if (InvokeReaderMethodWithProductResourceData != null)
            {
                ReaderResponseEventArgs readerResponseEventArgs = new ReaderResponseEventArgs();
                string userName = string.Empty;
                // In read-only mode the literal text "null" goes inside quotes, so it is a string,
                // not a JSON null.
                userName = (Config.ReadOnlyMode ? "null" : LoginVM.Instance.UserName);
                if (bSuccess && bSave && objDynamic.resourceType.Value.Equals(1))
                {
                    readerResponseEventArgs.Data = "{\"audio\":{\"code\":200,\"diagMessage\":\"Success\",\"pageLevelResponseSOList\":[{\"userName\":\"" + userName + "\",\"checksum\":\"" + CommonUtil.CalculateMd5OfFile(strFilePath + strFileNameTemp) + "\",\"object_id\":" + objDynamic.objectID.ToString() + ",\"audioPath\":\"file:///" + strFilePath.Replace("\\", "\\\\") + strFileNameTemp + "\",\"page_title\":\"" + objDynamic.pageTitle.ToString() + "\",\"product_id\":" + GetValidID(this._objProductViewModel) + "}]}}";
                }
                else if (bSuccess && bSave && objDynamic.resourceType.Value.Equals(2))
                {
                    readerResponseEventArgs.Data = "{\"audio\":{\"code\":200,\"diagMessage\":\"Success\",\"pageLevelResponseSOList\":[{\"userName\":\"" + userName + "\",\"checksum\":\"" + CommonUtil.CalculateMd5OfFile(strFilePath + strFileNameTemp) + "\",\"object_id\":" + objDynamic.objectID.ToString() + ",\"hotspotId\":" + objDynamic.hotspotId.ToString() + ",\"audioPath\":\"file:///" + strFilePath.Replace("\\", "\\\\") + strFileNameTemp + "\",\"page_title\":\"" + objDynamic.pageTitle.ToString() + "\",\"product_id\":" + GetValidID(this._objProductViewModel) + "}]}}";
                }
                else if (!bSave)
                {
                    // This is tested before failure, so an unsaved stop reports 202 even when
                    // bSuccess is false.
                    readerResponseEventArgs.Data = "{\"audio\":{\"code\":202,\"diagMessage\":\"Unsaved\"}}";
                }
                else
                {
                    // This is also reached on a successful save whose resource type is neither 1
                    // nor 2.
                    readerResponseEventArgs.Data = "{\"audio\":{\"code\":404,\"diagMessage\":\"Failure\"}}";
                }
                // The caller's responseFunction is copied into the event args unchanged.
                readerResponseEventArgs.ResponseFunction = objDynamic.responseFunction;
                InvokeReaderMethodWithProductResourceData(this, readerResponseEventArgs);
            }
        }
    }
}
