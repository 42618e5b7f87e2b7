/*
 * Records a product resource action through DatabaseManager for the logged-in user and the current
 * explore product, using the fields read from a dynamic object.
 */
using System;
using System.Data;
using evranex.com.magic.model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace evranex.com.magic.vm
{
    public partial class ExploreProductResourcesManager
    {
        #region Logging
        /// <summary>
        /// Add record the bookkeeping table about this production
        /// </summary>
        /// <param name="objDynamic"></param>
        /// <param name="objDataSet"></param>
        private bool UpdateProductResource(dynamic objDynamic,DataSet objDataSet)
        {
            // Stays false when the AnnotationFilesData table has no rows, because no update call
            // is then made.
            bool boolReturn = false;
            for (int intRow = 0; intRow < objDataSet.Tables["AnnotationFilesData"].Rows.Count; intRow++)
            {
                // The action type is trimmed and upper-cased before it is passed on, and each pass
                // overwrites the result, so only the last call's outcome is returned.
                boolReturn = DatabaseManager.Instance.UpdateProductResource(LoginVM.Instance.UserName, _objExploreProductViewModel.ID, objDynamic.objectID.ToString(), objDynamic.pageTitle.ToString(), objDynamic.resourceType.ToString(), objDynamic.actionType.ToString().Trim().ToUpper());

            }
            return boolReturn;
        }
        #endregion

    }
}
