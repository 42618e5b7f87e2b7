/*
 * Records a product resource file in the database, choosing the table from the resource type in
 * the dynamic object. Type 1 goes to the product resources table, and type 2 goes to the teacher
 * submission table with the hotspot id and a not-submitted status. Both store the full path and
 * the file's MD5.
 */
using System;
using evranex.com.magic.model;
using evranex.com.utils;

namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {

        #region Insert product data to database 20190704
        /// <summary>
        /// Insert product resource data to db
        /// </summary>
        /// <param name="objDynamic"></param>
        /// <param name="strFilePath"></param>
        /// <param name="strFileName"></param>
        private void InsertProductData(dynamic objDynamic, string strFilePath, string strFileName)
        {
            // Any resource type other than 1 or 2 matches neither branch, so nothing is inserted.
            if (objDynamic.resourceType.Value.Equals(1))
            {
                // Path and name are joined by plain concatenation, so strFilePath must end with a
                // separator, and the file must exist so its MD5 can be computed.
                DatabaseManager.Instance.InsertProductResourcesData(LoginVM.Instance.UserName, GetValidID(_objProductViewModel), objDynamic.objectID.ToString(), "", objDynamic.pageTitle.ToString(),
                    "", strFilePath + strFileName, CommonUtil.CalculateMd5OfFile(strFilePath + strFileName), objDynamic.actionType.ToString(), objDynamic.resourceType.ToString(), "false");

            }
            else if (objDynamic.resourceType.Value.Equals(2))
            {
                //For student S-T exchange file

                //Instert product resources teachers submission table
                DatabaseManager.Instance.InsertProductResourcesTeacherSubmissionData(LoginVM.Instance.UserName, GetValidID(_objProductViewModel),
                   objDynamic.objectID.ToString(), objDynamic.hotspotId.ToString(), "", objDynamic.pageTitle.ToString(), "", strFilePath + strFileName,
                    CommonUtil.CalculateMd5OfFile(strFilePath + strFileName), objDynamic.actionType.ToString(), objDynamic.resourceType.ToString(), STR_STATUS_NOT_SUBMIT, "false");

            }
        }
        #endregion
    }

}
