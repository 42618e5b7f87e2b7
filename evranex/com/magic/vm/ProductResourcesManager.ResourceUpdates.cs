/*
 * Sends a product resource change, described by a dynamic object, to the database once for each
 * row of a named table in a DataSet. One method handles the teacher-submission table and the other
 * the regular annotation table, and each returns the outcome of its last database call.
 */
using System;
using System.Drawing.Imaging;
using evranex.com.magic.model;
using System.Data;
using System.Windows;
using Microsoft.Win32;

using System.Windows.Threading;
using System.Speech.Synthesis;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Newtonsoft.Json.Linq;
using WMPLib;
using FocusVMLib;
using System.Windows.Controls;
using VerticalAlignment = System.Windows.VerticalAlignment;
using System.Security.Cryptography;
using Ionic.Zip;
using System.Speech.Recognition;


namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        /// <summary>
        /// Calls the database once for each row of AnnotationFilesDataTeacherSubmission. With zero
        /// rows nothing is sent and false is returned; otherwise the result of the final call is
        /// returned.
        /// </summary>
        private bool UpdateProductResourceTeacherSubmission(dynamic objDynamic, DataSet objDataSet)
        {
            bool success = false;
            for (int count = 0; count < objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows.Count; count++)
            {

                // The action type is trimmed and upper-cased before sending, so " add " becomes
                // "ADD".
                success = DatabaseManager.Instance.UpdateProductResourceTeacherSubmission(LoginVM.Instance.UserName, GetValidID(_objProductViewModel), objDynamic.objectID.ToString(), objDynamic.hotspotId.ToString(), objDynamic.resourceType.ToString(), objDynamic.actionType.ToString().Trim().ToUpper());
            }
            return success;
        }
        /// <summary>
        /// Follows the same pattern as the teacher variant, but it sends pageTitle where that one
        /// sends hotspotId, and its row count comes from the AnnotationFilesData table.
        /// </summary>
        private bool UpdateProductResource(dynamic objDynamic, DataSet objDataSet)
        {
            bool success = false;
            for (int count = 0; count < objDataSet.Tables["AnnotationFilesData"].Rows.Count; count++)
            {

                success = DatabaseManager.Instance.UpdateProductResource(LoginVM.Instance.UserName, GetValidID(_objProductViewModel), objDynamic.objectID.ToString(), objDynamic.pageTitle.ToString(), objDynamic.resourceType.ToString(), objDynamic.actionType.ToString().Trim().ToUpper());
            }
            return success;
        }
    }
}
