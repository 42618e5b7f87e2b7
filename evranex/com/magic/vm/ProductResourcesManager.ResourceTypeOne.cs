/*
 * Removes the audio recording tied to the current product page: it builds the path of the page's
 * .wav file, reconciles the matching rows in the product-resource database, then deletes the file.
 * The session root depends on read-only mode, and the folder depends on whether a user name is
 * set. Both values come from shared singletons. Read-only mode skips the database and reports
 * success directly. The file is removed in either mode, and the returned flag reflects only the
 * database step.
 */
#region

using System;
using Microsoft.CSharp.RuntimeBinder;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Linq;
using evranex.com.magic.config;
using System.Windows;
using evranex.com.magic.model;
using NAudio.Wave;
using Newtonsoft.Json;
using System.Windows.Threading;
using Ionic.Zip;

#endregion

namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        /// <summary>
        /// Members of objDynamic are resolved at run time, so a missing pageTitle, objectID,
        /// resourceType or actionType only fails when that member is first read.
        /// </summary>
        private bool PerformActionForResourceTypeOne(dynamic objDynamic)
        {
            var isDataDeleted = false;
            var strFileName = String.Empty;
            var audioFolder = String.Empty;
            string sessionPath;
            if (Config.ReadOnlyMode)
            {
                sessionPath=System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments)+@"\NFR\";
            }
            else
            {
                sessionPath = Config.ProductSessionDataPath;
            }
            // Anonymous sessions keep recordings directly under UserData, while signed-in users
            // get a per-user subfolder: product ID 12 and user ann give sessionPath +
            // 12\UserData\ann\AudioRecordings\.
            if (String.IsNullOrEmpty(LoginVM.Instance.UserName))
            {
                audioFolder = sessionPath + _objProductViewModel.ID + "\\UserData\\AudioRecordings\\";
                // pageTitle is used verbatim as the file name.
                strFileName = audioFolder + objDynamic.pageTitle + "." + "wav";
            }
            else
            {
                audioFolder = sessionPath + _objProductViewModel.ID + "\\UserData\\" + LoginVM.Instance.UserName +
                              "\\AudioRecordings\\";
                strFileName = audioFolder + objDynamic.pageTitle + "." + "wav";
            }

            //////Delete entry from ProductResource table (for user type case only)
            if (Config.ReadOnlyMode)
            {
                // No database access happens here, so the result is true even when no file exists.
                isDataDeleted = true;
            }
            else
            {
                DataSet dtbl =
           DatabaseManager.Instance.FetchProductResources(LoginVM.Instance.UserName, GetValidID(_objProductViewModel),
           objDynamic.objectID.ToString(), objDynamic.pageTitle.ToString(), objDynamic.resourceType.ToString());
                // Only rows whose actionType differs from the requested one are changed. Dirty
                // rows are rewritten with the new action type and clean rows are deleted.
                // isDataDeleted keeps only the last such call's result, so it stays false when the
                // table is empty or every row matches.
                for (var intCnt = 0; intCnt < dtbl.Tables["AnnotationFilesData"].Rows.Count; intCnt++)
                {
                    string annType = dtbl.Tables["AnnotationFilesData"].Rows[intCnt]["actionType"].ToString().Trim().ToUpper();
                    // isDirty is compared as lowercase text, so any value other than true or false
                    // leaves the row untouched.
                    string isDirty = dtbl.Tables["AnnotationFilesData"].Rows[intCnt]["isDirty"].ToString().Trim().ToLower();
                    if (!annType.Equals(objDynamic.actionType.ToString().Trim().ToUpper()) && isDirty.Equals("true"))
                    {
                        isDataDeleted = DatabaseManager.Instance.UpdateProductResource(LoginVM.Instance.UserName,
                                                           GetValidID(_objProductViewModel),
                                                           objDynamic.objectID.ToString(), objDynamic.pageTitle.ToString(),
                                                           objDynamic.resourceType.ToString(),
                                                           objDynamic.actionType.ToString().Trim().ToUpper());
                    }
                    else if (!annType.Equals(objDynamic.actionType.ToString().Trim().ToUpper()) && isDirty.Equals("false"))
                    {
                        isDataDeleted = DatabaseManager.Instance.DeleteProductResource(LoginVM.Instance.UserName,
                                                     GetValidID(_objProductViewModel),
                                                     objDynamic.objectID.ToString(),
                                                     objDynamic.resourceType.ToString(), false);
                    }
                }
            }

            //////////Delete file from the below path(for both reviewer and user type case)
            if (File.Exists(strFileName) &&
                Path.GetFullPath(strFileName).StartsWith(Path.GetFullPath(audioFolder), StringComparison.OrdinalIgnoreCase))
            {
                // The prefix check keeps deletion inside audioFolder even if pageTitle contains
                // segments such as ..; a missing file is skipped silently.
                File.Delete(strFileName);
            }

            // Whether the file was deleted does not affect this value.
            return isDataDeleted;
        }
    }
}
