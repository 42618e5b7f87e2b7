/*
 * Clears a stored audio recording for one hotspot on a product page. It picks a save root from the
 * read-only setting and a per-user or shared recordings folder, then builds a file name from the
 * page title and hotspot id. Matching teacher-submission rows whose stored action differs from the
 * requested one are updated if dirty, or deleted if not. Last, the matching wav file is removed,
 * but only if its resolved path stays inside the recordings folder.
 */
using evranex.com.magic.model;
using Newtonsoft.Json;
using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using evranex.com.magic.config;

namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        private bool PerformActionForResourceTypeTwo(dynamic objDynamic)
        {
            bool isSuccess = false;
            string fullPathName;
            string recordingsDirectory;
            string filesSaveDirectory;
            // Read-only mode writes under the machine-wide common documents folder instead of the
            // configured session data path.
            if (Config.ReadOnlyMode)
            {
                filesSaveDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\NFR\\";
            }
            else
            {
                filesSaveDirectory = Config.ProductSessionDataPath;
            }
            // With no logged-in user name, recordings go to a shared folder that has no user
            // segment.
            if (string.IsNullOrEmpty(LoginVM.Instance.UserName))
            {
                recordingsDirectory = filesSaveDirectory + _objProductViewModel.ID + "\\UserData\\AudioRecordings\\";
            }
            else
            {
                recordingsDirectory = filesSaveDirectory + _objProductViewModel.ID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\";
            }
            // For example, page title "Intro" and hotspot id 7 give "Intro-7.wav" in the
            // recordings folder.
            fullPathName = recordingsDirectory + objDynamic.pageTitle + "-" + objDynamic.hotspotId.ToString() + "." + "wav";
            DataSet dataSet = DatabaseManager.Instance.FetchProductResourcesTeacherSubmission(LoginVM.Instance.UserName,
             GetValidID(_objProductViewModel), objDynamic.objectID.ToString(), objDynamic.hotspotId.ToString(), objDynamic.pageTitle.ToString(),
                objDynamic.resourceType.ToString());
            // Each qualifying row overwrites isSuccess, so the result reflects only the last
            // database call; it stays false when no row's action differs or when isDirty is
            // neither "true" nor "false".
            for (int i = 0; i < dataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows.Count; i++)
            {
                string actionType = dataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["actionType"].ToString().Trim().ToUpper();
                string isDirty = dataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["isDirty"].ToString().Trim().ToLower();
               
                if (!actionType.Equals(objDynamic.actionType.ToString().Trim().ToUpper()) && isDirty.Equals("true"))
                {
                    isSuccess = DatabaseManager.Instance.UpdateProductResourceTeacherSubmission(LoginVM.Instance.UserName,
                         GetValidID(_objProductViewModel), objDynamic.objectID.ToString(), objDynamic.hotspotId.ToString(),
                         objDynamic.resourceType.ToString(), objDynamic.actionType.ToString().Trim().ToUpper());
                }
                else if (!actionType.Equals(objDynamic.actionType.ToString().Trim().ToUpper()) && isDirty.Equals("false"))
                {
                    isSuccess = DatabaseManager.Instance.DeleteProductResourceTeacherSubmission(LoginVM.Instance.UserName,
                         GetValidID(_objProductViewModel), objDynamic.objectID.ToString(), objDynamic.hotspotId.ToString(), 
                         objDynamic.resourceType.ToString(),
                        false);
                }

            }
            // The file is deleted whatever the database calls returned; the folder check stops a
            // page title with relative segments from resolving outside the recordings folder.
            if (IsPathUnderFolder(recordingsDirectory, fullPathName) && File.Exists(fullPathName))
            {
                File.Delete(fullPathName);
            }
            return isSuccess;
        }

        private static bool IsPathUnderFolder(string folder, string path)
        {
            try
            {
                string root = Path.GetFullPath(folder);
                // Adding the separator stops a sibling such as "AudioRecordings2" from matching
                // "AudioRecordings" as a plain string prefix.
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any path that cannot be resolved counts as outside the folder, so nothing is
                // deleted.
                return false;
            }
        }
    }
}
