/*
 * Records a teacher-submission action for a product resource through the database manager, and
 * adds file copy and delete helpers that skip missing files.
 */
using evranex.com.magic.model;
using evranex.com.magic.vm;
using System;
using System.Speech.Synthesis;
using System.IO;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using MvvmFoundation.Wpf;
using Ionic.Zip;

namespace evranex.com.magic.vm
{
    public partial class ExploreProductResourcesManager
    {
        #region SET_PRODUCT_RESOURCE_TEACHER_SUBMISSION
        /// <summary>
        /// Returns the result of the last database update only; with zero rows in the table no
        /// update runs and false is returned.
        /// </summary>
        private bool UpdateProductResourceTeacherSubmission(dynamic objDynamic, DataSet objDataSet)
        {
            bool bResult = false;
          
            for (int i = 0; i < objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows.Count; i++)
            {
                // The action type is trimmed and upper-cased, so " submit " is sent as "SUBMIT".
                bResult = DatabaseManager.Instance.UpdateProductResourceTeacherSubmission(LoginVM.Instance.UserName,
                _objExploreProductViewModel.ID, objDynamic.objectID.ToString(),
                objDynamic.hotspotId.ToString(), objDynamic.resourceType.ToString(), 
                objDynamic.actionType.ToString().Trim().ToUpper());
            }
            return bResult;
        }

        #endregion SET_PRODUCT_RESOURCE_TEACHER_SUBMISSION
        #region UTILITIES
        /// <summary>
        /// A missing source is skipped silently; File.Copy without overwrite throws if the
        /// destination already exists.
        /// </summary>
        private void CopyFile(string sourceFileName, string destFileName)
        {
            if (File.Exists(sourceFileName))
            {
                File.Copy(sourceFileName, destFileName);
            }
        }
      
        /// <summary>
        /// Deleting a file that does not exist does nothing.
        /// </summary>
        private void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }
        #endregion UTILITIES
    }
}
