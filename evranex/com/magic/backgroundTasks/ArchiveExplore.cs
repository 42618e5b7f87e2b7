/*
 * Removes downloaded explore products from local storage. For each product in _objData it deletes
 * the zip, or else the extracted folder, clears the product's database state and sets it to
 * archived on the UI thread. Failures are logged one product at a time and flagged without
 * stopping the loop. OnExecutionComplete reports the flag with a comma-separated list of the IDs
 * attempted.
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
    //for explore products
    internal class ArchiveExplore : BackgroundTask<List<ExploreProductViewModel>>
    {
        /// <summary>
        /// Set when any product fails and reset at the start of each Execute.
        /// </summary>
        private bool _bErrorInArchiving;
        /// <summary>
        /// Comma-separated IDs that OnExecutionComplete reads, so Execute must run first.
        /// </summary>
        StringBuilder sb;

        protected override void Execute(BackgroundWorker worker, DoWorkEventArgs e)
        {
            sb = new StringBuilder();
            _bErrorInArchiving = false;
            foreach (ExploreProductViewModel objProduct in _objData)
            {
                try
                {
                    // The ID is added before anything is deleted, so a product that fails later is
                    // still listed; for IDs 7 and 9 the result is "7,9".
                    if (string.IsNullOrEmpty(sb.ToString()))
                    {
                        sb.Append(objProduct.ID);
                    }
                    else
                    {
                        sb.Append("," + objProduct.ID);
                    }
                    FileInfo file = new FileInfo(objProduct.ProductRootDirectory + "/" + objProduct.ID + CommonUtil.ConcatenateString(".", "zip"));
                    // If the zip exists, the extracted folder is not touched.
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
                    // Every database call here is keyed by ID, with no MBID choice by library
                    // type.
                    DatabaseManager.Instance.DeleteProductResources(LoginVM.Instance.UserName, objProduct.ID);
                    DatabaseManager.Instance.DeleteProductResourcesTeacherSubmission(LoginVM.Instance.UserName, objProduct.ID);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        objProduct.SetToArchivedState();
                    }));
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        // Only the selection is reset on failure; IsDownloaded keeps its value.
                        objProduct.Selected = false;
                    }));
                    _bErrorInArchiving = true;
                    HandleException.ExceptionLogging(Config.LogFile, "Error in archiving: " + ex.Message.ToString(), ex.StackTrace, Config.WriteLog);
                }
            }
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
