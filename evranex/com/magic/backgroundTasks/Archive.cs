/*
 * Removes downloaded products from local storage and marks them as not downloaded. For each
 * product in _objData, Execute deletes the product's zip, or its extracted folder if there is no
 * zip. It then updates the database and switches the view model to the archived state on the UI
 * thread. A failure on one product is logged, flags the run and resets that product's state
 * without stopping the loop. OnExecutionComplete reports the flag together with a comma-separated
 * list of the IDs attempted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.utils;

namespace evranex.com.magic.backgroundTasks
{
    internal class Archive : BackgroundTask<List<ProductViewModel>>
    {
        /// <summary>
        /// Set when any product fails and reset at the start of each Execute.
        /// </summary>
        private bool _bErrorInArchiving;
        /// <summary>
        /// Comma-separated IDs of every product attempted. OnExecutionComplete reads it, so Execute
        /// must run first.
        /// </summary>
        StringBuilder sb;

        protected override void Execute(BackgroundWorker worker, DoWorkEventArgs e)
        {
            sb = new StringBuilder();
            _bErrorInArchiving = false;
            foreach (ProductViewModel objProduct in _objData)
            {
                try
                {
                    // The ID is added before anything is deleted, so a product that fails later is
                    // still listed; for IDs 12 and 15 the result is "12,15".
                    if (string.IsNullOrEmpty(sb.ToString()))
                    {
                        sb.Append(objProduct.ID);
                    }
                    else
                    {
                        sb.Append("," + objProduct.ID);
                    }
                    FileInfo file = new FileInfo(objProduct.ProductRootDirectory + "/" + objProduct.ID + CommonUtil.ConcatenateString(".", "zip"));
                    // Only one form is removed: if the zip exists, the folder is left alone.
                    if (file.Exists)
                    {
                        file.Delete();
                    }
                    else
                    {
                        DirectoryInfo info = new DirectoryInfo(objProduct.ProductRootDirectory + "\\" + objProduct.ID);
                        if (info.Exists)
                        {
                            // File attributes are set to normal first, so read-only files do not
                            // stop the recursive Delete.
                            SetAttributesNormal(info);
                            info.Delete(true);
                        }
                    }
                    
                    DatabaseManager.Instance.UpdateIsProductDownloaded(objProduct.ID, "NO", -1, -1, "archiving");
                    // GetValidID uses MBID for kea_library products, while the downloaded flag
                    // above is keyed by ID.
                    DatabaseManager.Instance.DeleteProductResources(LoginVM.Instance.UserName, GetValidID(objProduct));
                    DatabaseManager.Instance.DeleteProductResourcesTeacherSubmission(LoginVM.Instance.UserName, GetValidID(objProduct));
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        objProduct.SetToArchivedState();
                    }));
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        // On failure the product is shown as still downloaded and deselected, even
                        // if some of its files were already removed.
                        objProduct.Selected = false;
                        objProduct.IsDownloaded = true;
                    })); 
                    _bErrorInArchiving = true;
                    HandleException.ExceptionLogging(Config.LogFile, "Error in archiving: " + ex.Message.ToString(), ex.StackTrace, Config.WriteLog);
                }
            }
        }

        private string GetValidID(ProductViewModel objProduct)
        {
            string strID;
            if (objProduct.LibraryType == "kea_library")
            {
                strID = objProduct.MBID;
            }
            else
            {
                strID = objProduct.ID;
            }
            return strID;
        }

        /// <summary>
        /// Recursively goes through all the directories and set all the file attributes to normal
        /// </summary>
        private void SetAttributesNormal(DirectoryInfo objDirectory)
        {
            foreach (DirectoryInfo subDirectory in objDirectory.GetDirectories())
            {
                SetAttributesNormal(subDirectory);
            }

            foreach (FileInfo file in objDirectory.GetFiles())
            {
                file.Attributes = FileAttributes.Normal;
            }
        }     

        protected override void OnExecutionComplete()
        {
            if (_onCompleteHandler != null)
                _onCompleteHandler.DynamicInvoke(_bErrorInArchiving, sb.ToString());
        }
    }
}
