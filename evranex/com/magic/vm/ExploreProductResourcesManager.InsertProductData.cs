/*
 * Records a downloaded product resource in the local database, choosing the insert call from the
 * resource type in a dynamic object and tagging the row with the logged-in user and current
 * product ID.
 */
using evranex.com.magic.model;
using evranex.com.utils;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;

namespace evranex.com.magic.vm
{
    public partial class ExploreProductResourcesManager
    {
        /// <summary>
        /// The path is built by plain concatenation, so strFilePath must already end with a
        /// separator, and the MD5 is read from that same file.
        /// </summary>
        private void InsertProductData(dynamic objDynamic, string strFilePath, string strFileName)
        {
            // Only types 1 and 2 are handled; any other resourceType inserts nothing.
            if(objDynamic.resourceType.Value.Equals(1))
            {
                DatabaseManager.Instance.InsertProductResourcesData(
                    LoginVM.Instance.UserName,
                    _objExploreProductViewModel.ID,
                    objDynamic.objectID.ToString(),
                    "",
                    objDynamic.pageTitle.ToString(),
                    "",
                    strFilePath+strFileName,
                    CommonUtil.CalculateMd5OfFile(strFilePath + strFileName),
                    objDynamic.actionType.ToString(),
                    objDynamic.resourceType.ToString(),
                    "false");
            }
            else if(objDynamic.resourceType.Value.Equals(2))
            {
                // Type 2 rows also carry hotspotId and start with the not-submitted status
                // constant.
                DatabaseManager.Instance.InsertProductResourcesTeacherSubmissionData(
                    LoginVM.Instance.UserName, 
                    _objExploreProductViewModel.ID,
                    objDynamic.objectID.ToString(),
                    objDynamic.hotspotId.ToString(),
                    "",
                    objDynamic.pageTitle.ToString(),
                    "",
                    strFilePath + strFileName,
                    CommonUtil.CalculateMd5OfFile(strFilePath + strFileName),
                    objDynamic.actionType.ToString(),
                    objDynamic.resourceType.ToString(),
                    STR_STATUS_NOT_SUBMIT,
                    "false");
            }
        }
    }
}
