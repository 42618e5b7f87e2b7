/*
 * Removes the saved audio recording for a page and reconciles the matching product-resource
 * records. It builds a per-product, optionally per-user, recordings folder from the session path,
 * or from a shared documents folder in read-only mode. Outside read-only mode it compares each
 * stored record's action type with the requested one, then updates or deletes that record. Finally
 * it deletes the page's wav file and returns the database outcome.
 */
using evranex.com.magic.config;
using evranex.com.magic.model;
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace evranex.com.magic.vm
{
    public partial class ExploreProductResourcesManager
    {
        #region Private Methods

        private bool PerformActionForResourceTypeOne(dynamic objDynamic)
        {
            // Stays false when no record needs changing; with several records only the last update
            // or delete result is kept.
            bool flag = false;
            string wavFilePath = "";            
            string audioFolder = "";
            string str;
            if (Config.ReadOnlyMode)
            {
                str = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) + "\\NFR\\";
            }
            else
            {
                str = Config.ProductSessionDataPath;
            }

            // An empty user name omits the user subfolder: ID 7, user "ann", title "p1" gives str
            // + "7\UserData\ann\AudioRecordings\p1.wav".
            if (string.IsNullOrEmpty(LoginVM.Instance.UserName))
            {
                audioFolder = str + this._objExploreProductViewModel.ID + "\\UserData\\AudioRecordings\\";
                wavFilePath = audioFolder + objDynamic.pageTitle + "." + "wav";
            }
            else
            {
                audioFolder = str + this._objExploreProductViewModel.ID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\";
                wavFilePath = audioFolder + objDynamic.pageTitle + "." + "wav";
            }

            if (Config.ReadOnlyMode)
            {
                // Read-only mode reports success without touching the database, but still deletes
                // the file.
                flag = true;
            }
            else
            {
                DataSet fdsObj = DatabaseManager.Instance.FetchProductResources(LoginVM.Instance.UserName, this._objExploreProductViewModel.ID, objDynamic.objectID.ToString(), objDynamic.pageTitle.ToString(), objDynamic.resourceType.ToString());
                for (int i = 0; i < fdsObj.Tables["AnnotationFilesData"].Rows.Count; ++i)
                {
                    string actionType = fdsObj.Tables["AnnotationFilesData"].Rows[i]["actionType"].ToString().Trim().ToUpper();
                    string isDirty = fdsObj.Tables["AnnotationFilesData"].Rows[i]["isDirty"].ToString().Trim().ToLower();
                    // Action types are compared case-insensitively; dirty records take the new
                    // action, clean ones are deleted, matching ones are left alone.
                    if (!actionType.Equals(objDynamic.actionType.ToString().Trim().ToUpper()) && isDirty.Equals("true"))
                    {
                        flag = DatabaseManager.Instance.UpdateProductResource(LoginVM.Instance.UserName, this._objExploreProductViewModel.ID, objDynamic.objectID.ToString(), objDynamic.pageTitle.ToString(), objDynamic.resourceType.ToString(), objDynamic.actionType.ToString().Trim().ToUpper());

                    }
                    else if (!actionType.Equals(objDynamic.actionType.ToString().Trim().ToUpper()) && isDirty.Equals("false"))
                    {
                        flag = DatabaseManager.Instance.DeleteProductResource(LoginVM.Instance.UserName, this._objExploreProductViewModel.ID, objDynamic.objectID.ToString(), objDynamic.resourceType.ToString(), false);
                    }
                }
            }

            // The prefix check keeps deletion inside the recordings folder even if the page title
            // holds path segments like "..".
            if (File.Exists(wavFilePath) &&
                Path.GetFullPath(wavFilePath).StartsWith(Path.GetFullPath(audioFolder), StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(wavFilePath);
            }
            return flag;
        }

        #endregion

    }
}
