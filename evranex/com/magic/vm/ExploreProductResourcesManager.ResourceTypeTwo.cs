/*
 * Handles an action on an audio-recording resource tied to a page hotspot. It reconciles the
 * teacher-submission database records with the requested action type, then removes the matching
 * local .wav file. The file's folder depends on read-only mode and on whether a user name is set.
 * The database is reached through DatabaseManager, and the user comes from LoginVM.
 */
using System;
using System.Data;
using System.Windows;
using evranex.com.magic.model;
using evranex.com.magic.config;
using MvvmFoundation.Wpf;
using System.Windows.Controls;
using System.Windows.Ink;
using System.IO;
using evranex.com.magic.vm;
using System.Windows.Controls.Primitives;
using System.Timers;
using NAudio.Wave;
using System.Speech.Synthesis;
using System.Web;
using HtmlAgilityPack;
using Ionic.Zip;

namespace evranex.com.magic.vm
{
    public partial class ExploreProductResourcesManager
    {
        /// <summary>
        /// Returns the result of the last update or delete call made in the loop, or false when no
        /// row leads to a call.
        /// </summary>
        private bool PerformActionForResourceTypeTwo(dynamic objDynamic) {

            bool b = false;
            String strFilePath;
            // In read-only mode the recording is looked up under the shared public documents NFR
            // folder instead of the session data path.
            if (Config.ReadOnlyMode)
            {
                strFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\NFR\\";
            }
            else
            {
                strFilePath = Config.ProductSessionDataPath;
            }

            String strPath;
            // With no user name the file sits directly under UserData; otherwise it sits in a
            // per-user subfolder. For page title "Intro" and hotspot 5 the file name is
            // "Intro-5.wav".
            if (string.IsNullOrEmpty(LoginVM.Instance.UserName))
            {
                strPath = strFilePath + _objExploreProductViewModel.ID + "\\UserData\\AudioRecordings\\" + objDynamic.pageTitle + "-" + objDynamic.hotspotId.ToString() + ".wav";

            }
            else
            {
                strPath = strFilePath + _objExploreProductViewModel.ID +"\\UserData\\"+ LoginVM.Instance.UserName +"\\AudioRecordings\\" + objDynamic.pageTitle + "-" + objDynamic.hotspotId.ToString() + ".wav";
            }
           
            DataSet dsResource = DatabaseManager.Instance.FetchProductResourcesTeacherSubmission(LoginVM.Instance.UserName, _objExploreProductViewModel.ID, objDynamic.objectID.ToString(), objDynamic.hotspotId.ToString(), objDynamic.pageTitle.ToString(), objDynamic.resourceType.ToString());

            // Every iteration passes the same identifiers, so each row only decides whether an
            // update or a delete is issued.
            for (int i = 0; i < dsResource.Tables["AnnotationFilesDataTeacherSubmission"].Rows.Count; i++)
            {
                String strActionType = dsResource.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["actionType"].ToString().Trim().ToUpper();
                String strIsDirty = dsResource.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["isDirty"].ToString().Trim().ToLower();

                // Action types are compared trimmed and upper-cased, and isDirty is compared as
                // the text "true" or "false". Rows with a matching action type or any other
                // isDirty text trigger no call.
                if (!strActionType.Equals(objDynamic.actionType.ToString().Trim().ToUpper()) && strIsDirty.Equals("true"))
                {
                    b = DatabaseManager.Instance.UpdateProductResourceTeacherSubmission(LoginVM.Instance.UserName, _objExploreProductViewModel.ID, objDynamic.objectID.ToString(), objDynamic.hotspotId.ToString(), objDynamic.resourceType.ToString(), objDynamic.actionType.ToString().Trim().ToUpper());
                }

                else if (!strActionType.Equals(objDynamic.actionType.ToString().Trim().ToUpper())
                    && strIsDirty.Equals("false"))
                {
                    b = DatabaseManager.Instance.DeleteProductResourceTeacherSubmission(LoginVM.Instance.UserName, _objExploreProductViewModel.ID, objDynamic.objectID.ToString(), objDynamic.hotspotId.ToString(), objDynamic.resourceType.ToString(),false);
                }

            }

            // The recording is deleted whatever the database calls returned.
            if (File.Exists(strPath))
            {
                File.Delete(strPath);
            }
            return b;
        }

    }
}
