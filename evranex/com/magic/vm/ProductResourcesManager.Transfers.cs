/*
 * Keeps one user's audio recordings for a product in step between the local database, the disk and
 * the server, and then hands the result to the reader as JSON. DownloadResources first runs both
 * Validata methods, which delete stale database rows and files and drop entries that are already
 * current. It then merges what is left into _objList and starts one async download per entry.
 * DownloadCompleted writes a database row for each full download and counts completions in
 * _iTotalFilesDownloaded. When the count reaches _objList.Count, or when nothing was queued,
 * PrepareJSON rebuilds both JSON strings from the database and SendProductResourcesData passes
 * them to the reader through events and unblocks the UI. The upload and delete handlers update the
 * database after the server answers, and each ends by calling OnProducteResourceDeletedOrUploaded.
 */
using evranex.com.magic.vo;
using evranex.com.utils;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using evranex.com.magic.model;
using evranex.com.magic.config;
using evranex.com.magic.events;
using System.Data;
using Newtonsoft.Json;
using System.IO;
using System.Windows.Threading;
using model.com.magic.model;

using System.Windows;

namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        #region CLASS METHODS

        /**
          *This method will download all the resources
          */
        private void DownloadResources()
        {
            // Resets the completion counter that DownloadCompleted compares with _objList.Count; a
            // count left over from an earlier run would make that comparison miss, and PrepareJSON
            // would never be reached.
            this._iTotalFilesDownloaded = 0;

            // Builds the per-product, per-user AudioRecordings folder and creates it if it is
            // absent; Directory.CreateDirectory also creates any missing parent folders.
            string strLocation = Config.ProductSessionDataPath + @"\" + _objProductViewModel.ID + @"\UserData\" + LoginVM.Instance.UserName + @"\AudioRecordings";

            if (!Directory.Exists(strLocation))
            {
                Directory.CreateDirectory(strLocation);
            }

            // Both validations must run before the merge, because they remove the entries that are
            // already current and leave only those that need downloading.
            ValidataProductResourcesList();

            ValidataProductResourcesTeacherSubmissionList();

            // Plain resources come first and teacher submissions after them; the merged list is
            // kept in a field because DownloadCompleted looks entries up in it by URL and uses its
            // Count as the completion target.
            IEnumerable<KeyValuePair<string, ProductResource>> enumerable = _objProductResourcesList.Concat(_objProductResourcesTeacherSubmissionList);

            _objList = enumerable.ToList();

            // Each call only starts an asynchronous download, so the loop does not wait; results
            // arrive later in DownloadCompleted.
            for (int i = 0; i < _objList.Count; i++)
            {
                DownloadProductResource(_objList[i].Value.FileDownloadPath, _objList[i].Value.FileLocalPath, _objList[i].Value.ProductID.ToString());
            }

            // With nothing queued, no completion callback will ever fire, so the JSON has to be
            // prepared here or the reader would never receive it.
            if (_objList.Count == 0)
            {
                PrepareJSON();
            }

        }

        /**
         * This method checks DB for all the product resource teacher submission data.
         * Rows that do not match a dirty entry of the list are deleted from DB and disk.
         * Entries of the list that are already on disk with the same checksum
         * are removed from the list so that they are not downloaded again.
         */
        private void ValidataProductResourcesTeacherSubmissionList()
        {
            bool bFound = false;

            // Fetches the stored teacher-submission rows for this product and user, read from the
            // AnnotationFilesDataTeacherSubmission table.
            DataSet objDataSetTeacherSubmission = DatabaseManager.Instance.FetchProductResourceTeacherSubmissionData(GetValidID(_objProductViewModel), LoginVM.Instance.UserName, "");

            bool bIsDirty;
            bool bPage;
            bool bFileLocal;
            bool bChecksum;

            // First pass: a database row is kept only if some list entry has the same page title
            // and path and the row is marked dirty; any other row is removed from the database and
            // disk by DeleteResources.
            for (int i = 0; i < objDataSetTeacherSubmission.Tables["AnnotationFilesDataTeacherSubmission"].Rows.Count; i++)
            {
                bFound = false;
                for (int j = 0; j < _objProductResourcesTeacherSubmissionList.Count; j++)
                {
                    bPage = (objDataSetTeacherSubmission.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["pageTitle"].ToString() == _objProductResourcesTeacherSubmissionList[j].Value.PageTitle.ToString());
                    // Rows are compared in forward-slash form, so a list path such as a\p1.wav is
                    // turned into a/p1.wav before it is compared with the column value.
                    bFileLocal = (objDataSetTeacherSubmission.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["fileLocalPath"].ToString()
                       == _objProductResourcesTeacherSubmissionList[j].Value.FileLocalPath.ToString().Replace(@"\", @"/"));
                    // The text comparison is trimmed and case-insensitive, so "True" and " TRUE "
                    // both count as dirty, while an empty or DBNull value counts as not dirty.
                    bIsDirty = (objDataSetTeacherSubmission.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["isDirty"].ToString().Trim().ToLower() == bool.TrueString.ToLower());

                    if (Verify(bPage, bFileLocal, bIsDirty))
                    {
                        bFound = true;
                        break;
                    }
                }

                // Called for every row; DeleteResources does nothing when a match was found.
                DeleteResources(bFound, objDataSetTeacherSubmission, i);

            }

            // Second pass: an entry is dropped from the download queue when a row with the same
            // page, path and checksum exists and the file is on disk. The DataSet still holds rows
            // deleted in the first pass, but once their files are gone the File.Exists check fails
            // and those entries stay queued.
            for (int i = 0; i < _objProductResourcesTeacherSubmissionList.Count; i++)
            {
                bFound = false;
                for (int j = 0; j < objDataSetTeacherSubmission.Tables["AnnotationFilesDataTeacherSubmission"].Rows.Count; j++)
                {
                    bPage = (objDataSetTeacherSubmission.Tables["AnnotationFilesDataTeacherSubmission"].Rows[j]["pageTitle"].ToString()
                                == _objProductResourcesTeacherSubmissionList[i].Value.PageTitle.ToString());
                    bFileLocal = (objDataSetTeacherSubmission.Tables["AnnotationFilesDataTeacherSubmission"].Rows[j]["fileLocalPath"].ToString()
                                == _objProductResourcesTeacherSubmissionList[i].Value.FileLocalPath.ToString().Replace(@"\", @"/"));
                    bChecksum = (objDataSetTeacherSubmission.Tables["AnnotationFilesDataTeacherSubmission"].Rows[j]["fileCheckSum"].ToString()
                                == _objProductResourcesTeacherSubmissionList[i].Value.FileCheckSum.ToString());


                    // All four conditions must hold; a changed checksum alone is enough to keep
                    // the entry queued for a fresh download.
                    if ((bPage && bFileLocal && File.Exists(_objProductResourcesTeacherSubmissionList[i].Value.FileLocalPath.ToString())) && bChecksum)
                    {
                        bFound = true;
                        break;
                    }
                }

                if (bFound)
                {
                    // After the removal the next entry shifts down into slot i, and the decrement
                    // makes the loop look at it instead of skipping it.
                    _objProductResourcesTeacherSubmissionList.Remove(_objProductResourcesTeacherSubmissionList[i]);

                    i--;
                }

            }
        }

        /// <summary>
        /// Returns true only when the title, the path and the dirty flag all match.
        /// </summary>
        private bool Verify(bool bPageTitle, bool bFileLocalPath, bool bIsDirty)
        {
            return bPageTitle && bFileLocalPath && bIsDirty;
        }

        /// <summary>
        /// For a row with no match, this deletes the teacher-submission database entry identified
        /// by objectID and HotSpotID with resource type "2" and then deletes its file. A failed
        /// file deletion is only logged, so validation goes on with the next row.
        /// </summary>
        private void DeleteResources(bool bFound, DataSet objDataSet, int iDataSetRow)
        {
            if (!bFound)
            {
                DatabaseManager.Instance.DeleteProductResourceTeacherSubmission
                    (LoginVM.Instance.UserName, GetValidID(_objProductViewModel),
                         objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iDataSetRow]["objectID"].ToString(),
                         objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iDataSetRow]["HotSpotID"].ToString()
                         , "2", true, false);

                try
                {
                    File.Delete(objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iDataSetRow]["fileLocalPath"].ToString());
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : ValidataProductResourcesTeacherSubmissionList() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }
        }

        /**
         * This method checks DB for all the product resource data.
         * Rows that do not match a dirty entry of the list are deleted from DB and disk.
         * Entries of the list that are already on disk with the same checksum
         * are removed from the list so that they are not downloaded again.
         */
        private void ValidataProductResourcesList()
        {
            bool bFound = false;

            DataSet objDataSet = DatabaseManager.Instance.FetchProductResourceData(GetValidID(_objProductViewModel), LoginVM.Instance.UserName, "");

            bool bIsDirty;
            bool bPage;
            bool bFileLocal;
            bool bChecksum;

            // First pass over the plain resource rows in AnnotationFilesData; it works like the
            // teacher-submission pass but rows are identified without a hotspot.
            for (int i = 0; i < objDataSet.Tables["AnnotationFilesData"].Rows.Count; i++)
            {
                bFound = false;

                for (int j = 0; j < _objProductResourcesList.Count; j++)
                {
                    bPage = (objDataSet.Tables["AnnotationFilesData"].Rows[i]["pageTitle"].ToString() == _objProductResourcesList[j].Value.PageTitle.ToString());
                    bFileLocal = (objDataSet.Tables["AnnotationFilesData"].Rows[i]["fileLocalPath"].ToString()
                       == _objProductResourcesList[j].Value.FileLocalPath.ToString().Replace(@"\", @"/"));
                    bIsDirty = (objDataSet.Tables["AnnotationFilesData"].Rows[i]["isDirty"].ToString().Trim().ToLower() == bool.TrueString.ToLower());

                    if (Verify(bPage, bFileLocal, bIsDirty))
                    {
                        bFound = true;
                        break;
                    }
                }

                // The helper deletes the row and its file only when no dirty match was found.
                DeleteProductResources(bFound, objDataSet, i);
            }

            // Second pass: the same page, path, checksum and on-disk test decides which plain
            // resources can skip downloading.
            for (int i = 0; i < _objProductResourcesList.Count; i++)
            {
                bFound = false;

                for (int j = 0; j < objDataSet.Tables["AnnotationFilesData"].Rows.Count; j++)
                {
                    bPage = (objDataSet.Tables["AnnotationFilesData"].Rows[j]["pageTitle"].ToString() == _objProductResourcesList[i].Value.PageTitle.ToString());
                    bFileLocal = (objDataSet.Tables["AnnotationFilesData"].Rows[j]["fileLocalPath"].ToString()
                       == _objProductResourcesList[i].Value.FileLocalPath.ToString().Replace(@"\", @"/"));
                    bChecksum = (objDataSet.Tables["AnnotationFilesData"].Rows[j]["fileCheckSum"].ToString()
                       == _objProductResourcesList[i].Value.FileCheckSum.ToString());

                    if ((bPage && bFileLocal && File.Exists(_objProductResourcesList[i].Value.FileLocalPath.ToString())) && bChecksum)
                    {
                        bFound = true;
                        break;
                    }
                }

                if (bFound)
                {
                    // The decrement below keeps the loop on the element that shifted into slot i.
                    _objProductResourcesList.Remove(_objProductResourcesList[i]);

                    i--;
                }
            }
        }

        /// <summary>
        /// Deletes a plain resource row by objectID with resource type "1" and then deletes its
        /// local file; a file-deletion error is logged and not rethrown.
        /// </summary>
        private void DeleteProductResources(bool bFound, DataSet objDataSet, int iDataSetRow)
        {
            if (!bFound)
            {
                DatabaseManager.Instance.DeleteProductResource(LoginVM.Instance.UserName, GetValidID(_objProductViewModel),
                 objDataSet.Tables["AnnotationFilesData"].Rows[iDataSetRow]["objectID"].ToString(), "1", true, false);
                try
                {
                    File.Delete(objDataSet.Tables["AnnotationFilesData"].Rows[iDataSetRow]["fileLocalPath"].ToString());
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : ValidataProductResourcesList() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }
        }

        /**
         * This method downloads product resource with the given name and product id
         */
        private void DownloadProductResource(string strURL, string strLocation, string strProductID)
        {
            // A new downloader is created for each file. Both handlers are attached here and
            // detached again in DownloadCompleted, so retries never stack subscriptions.
            DownloadFileAsyncExtended downloadFileSystemVm = new DownloadFileAsyncExtended();
            downloadFileSystemVm.DownloadProgressChanged += DownloadProgressChanged;
            downloadFileSystemVm.DownloadCompleted += DownloadCompleted;

            // The handlers cast e.UserToken back to this object, so it carries the URL, the target
            // path, the product id and the byte counts between callbacks; new Uri throws on a URL
            // that is not absolute.
            DownloadParams objParams = new DownloadParams
            {
                Uri = new Uri(strURL),
                Path = strLocation,
                ExtraInfo = strProductID
            };

            downloadFileSystemVm.DowloadFileAsync(strURL, strLocation, objParams, false, true);
        }

        /// <summary>
        /// Records the latest total and received byte counts so DownloadCompleted can tell a full
        /// transfer from a partial one.
        /// </summary>
        private void DownloadProgressChanged(object sender, FileDownloadProgressChangedEventArgs e)
        {
            try
            {
                DownloadParams objParams = (DownloadParams)e.UserToken;
                objParams.TotalByte = e.TotalBytesToReceive;
                objParams.ReceivedByte = e.BytesReceived;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DownloadProgressChanged() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void DownloadCompleted(object sender, FileDownloadCompletedEventArgs e)
        {
            try
            {
                DownloadFileAsyncExtended downloadFileAsyncExtended = (DownloadFileAsyncExtended)sender;

                DownloadParams objParams = (DownloadParams)e.UserToken;

                // Detaches the handlers from the finished downloader; a retry below uses a new
                // instance with its own subscriptions.
                downloadFileAsyncExtended.DownloadProgressChanged -= DownloadProgressChanged;
                downloadFileAsyncExtended.DownloadCompleted -= DownloadCompleted;

                // A full, non-empty transfer, for example 2048 of 2048 bytes, records the resource
                // in the database before it is counted.
                if (objParams.ReceivedByte == objParams.TotalByte && objParams.TotalByte != 0)
                {
                    // Matches the finished download to its entry by URL, and the first entry with
                    // that URL wins. With no match Value is null, the next line throws, and the
                    // error is logged without the download being counted.
                    KeyValuePair<string, ProductResource> objKVObject = _objList.Find(item => item.Value.FileDownloadPath.ToString() == objParams.Uri.ToString());

                    // An empty HotSpotID means a plain resource (type "1"); otherwise the entry is
                    // stored as a teacher submission (type "2") with its Status.
                    if (string.IsNullOrEmpty(objKVObject.Value.HotSpotID))
                    {
                        DatabaseManager.Instance.InsertProductResourcesData(objKVObject.Value.UserID, objKVObject.Value.ProductID, objKVObject.Value.ObjectID, "",
                           objKVObject.Value.PageTitle, objKVObject.Value.FileDownloadPath, objKVObject.Value.FileLocalPath, objKVObject.Value.FileCheckSum, "INSERT", "1", "true");
                    }
                    else
                    {
                        DatabaseManager.Instance.InsertProductResourcesTeacherSubmissionData(objKVObject.Value.UserID, objKVObject.Value.ProductID,
                            objKVObject.Value.ObjectID, objKVObject.Value.HotSpotID, "",
                             objKVObject.Value.PageTitle, objKVObject.Value.FileDownloadPath,
                             objKVObject.Value.FileLocalPath, objKVObject.Value.FileCheckSum, "INSERT", "2", objKVObject.Value.Status, "true");
                    }

                    int iCount = _objList.Count;

                    // Pre-increments and then compares: with 3 entries the completions bring the
                    // counter to 1, 2 and 3, and only at 3 is the list cleared and the JSON built.
                    if (iCount == ++_iTotalFilesDownloaded)
                    {
                        _objList.Clear();
                        PrepareJSON();
                    }
                }
                else if (objParams.ReceivedByte == objParams.TotalByte && objParams.TotalByte == 0)
                {
                    int iCount = _objList.Count;

                    if (iCount == ++_iTotalFilesDownloaded)
                    {
                        _objList.Clear();
                        PrepareJSON();
                    }
                }
                else
                {
                    // A partial transfer restarts the same URL and path with a fresh downloader;
                    // only an attempt that ends fully is counted toward the total.
                    DownloadProductResource(objParams.Uri.ToString(), objParams.Path, objParams.ExtraInfo);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : DownloadCompleted() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// The two JSON builders run before SendProductResourcesData because it tests the strings
        /// they set.
        /// </summary>
        private void PrepareJSON()
        {
            CreateTempFiles(_objProductViewModel.ID.ToString());
            PrepareProductResourcesJSON();
            PrepareProductResourceTeacherSubmissionJSON();
            SendProductResourcesData();
        }

        /**
         * This method prepares product resource JSON
         */
        private void PrepareProductResourcesJSON()
        {
            int iLatestNumber = 0;
            List<System.Collections.Hashtable> lsProductResource = new List<System.Collections.Hashtable>();

            try
            {
                // GetFiles throws if the folder is missing; the catch below then logs the error
                // and leaves _strProductResourcesData as it was.
                DirectoryInfo directoryInfo = new DirectoryInfo(Config.ProductSessionDataPath + _objProductViewModel.ID + @"\UserData\" + LoginVM.Instance.UserName + @"\AudioRecordings\");
                FileInfo[] files = directoryInfo.GetFiles();

                DataSet objDataSet = DatabaseManager.Instance.FetchProductResourceData(GetValidID(_objProductViewModel), LoginVM.Instance.UserName, "");

                for (int i = 0; i < objDataSet.Tables["AnnotationFilesData"].Rows.Count; i++)
                {
                    iLatestNumber = 0;

                    // Rows whose actionType is DELETE, in any letter case, are left out of the
                    // JSON.
                    if (!objDataSet.Tables["AnnotationFilesData"].Rows[i]["actionType"].ToString().ToUpper().Equals("DELETE"))
                    {
                        System.Collections.Hashtable hashMap = new System.Collections.Hashtable();
                        foreach (FileInfo file in files)
                        {
                            // Files named <pageTitle>_TempFile_<n> belong to this row; when
                            // several match, the number kept is the one from the last matching
                            // file GetFiles returns.
                            if (System.IO.Path.GetFileNameWithoutExtension(file.FullName).StartsWith(objDataSet.Tables["AnnotationFilesData"].Rows[i]["pageTitle"].ToString() + "_TempFile_", StringComparison.Ordinal))
                            {
                                // Example: p1_TempFile_3 loses "p1" and then "_TempFile_", which
                                // leaves "3" and gives 3. A remainder that is not a number throws,
                                // and the whole JSON build is abandoned.
                                iLatestNumber = Convert.ToInt32(System.IO.Path.GetFileNameWithoutExtension(file.FullName).Replace(objDataSet.Tables["AnnotationFilesData"].Rows[i]["pageTitle"].ToString(), "").Replace("_TempFile_", ""));
                            }
                        }
                        hashMap.Add("audioPath", @"file:///" + objDataSet.Tables["AnnotationFilesData"].Rows[i]["fileLocalPath"].ToString().Replace(@"/", @"\").Replace(@".wav", "_TempFile_" + iLatestNumber.ToString() + ".wav"));
                        hashMap.Add("checksum", objDataSet.Tables["AnnotationFilesData"].Rows[i]["fileChecksum"].ToString());
                        // Convert.ToInt32 throws on DBNull or non-numeric values, which also ends
                        // the build through the catch.
                        hashMap.Add("object_id", Convert.ToInt32(objDataSet.Tables["AnnotationFilesData"].Rows[i]["objectID"]));
                        hashMap.Add("page_title", objDataSet.Tables["AnnotationFilesData"].Rows[i]["pageTitle"].ToString());
                        hashMap.Add("product_id", Convert.ToInt32(objDataSet.Tables["AnnotationFilesData"].Rows[i]["productID"]));
                        hashMap.Add("userName", objDataSet.Tables["AnnotationFilesData"].Rows[i]["userID"].ToString());

                        lsProductResource.Add(hashMap);
                    }
                }

                string strProductResourcesJSON = JsonConvert.SerializeObject(lsProductResource);

                // The serialized array is wrapped in a fixed envelope that always reports code 200
                // and "Success".
                _strProductResourcesData = "{\"audio\":{\"code\":200,\"diagMessage\":\"Success\",\"pageLevelResponseSOList\":" + strProductResourcesJSON + "}}";
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : PrepareProductResourcesJSON() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /**
         * This method prepares product resource teacher submission JSON
         */
        private void PrepareProductResourceTeacherSubmissionJSON()
        {
            int iLatestNumber = 0;
            List<System.Collections.Hashtable> lsProductResource = new List<System.Collections.Hashtable>();

            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(Config.ProductSessionDataPath + _objProductViewModel.ID + @"\UserData\" + LoginVM.Instance.UserName + @"\AudioRecordings\");
                FileInfo[] files = directoryInfo.GetFiles();

                DataSet objDataSet = DatabaseManager.Instance.FetchProductResourceTeacherSubmissionData(GetValidID(_objProductViewModel), LoginVM.Instance.UserName, "");

                for (int i = 0; i < objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows.Count; i++)
                {
                    iLatestNumber = 0;

                    if (!objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["actionType"].ToString().ToUpper().Equals("DELETE"))
                    {

                        System.Collections.Hashtable hashMap = new System.Collections.Hashtable();
                        foreach (FileInfo file in files)
                        {
                            // Teacher-submission temp files use the pattern
                            // <pageTitle>-<HotSpotID>_TempFile_<n>; for example, p1-7_TempFile_2
                            // yields 2 after the prefix is removed.
                            string strPageTitleAndHotSpotIDFormat = objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["pageTitle"].ToString()
                                + "-" + objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["HotSpotID"].ToString() + "_TempFile_";
                            if (System.IO.Path.GetFileNameWithoutExtension(file.FullName).StartsWith(strPageTitleAndHotSpotIDFormat, StringComparison.Ordinal))
                            {
                                iLatestNumber = Convert.ToInt32(System.IO.Path.GetFileNameWithoutExtension(file.FullName).Replace(strPageTitleAndHotSpotIDFormat, ""));
                            }
                        }
                        hashMap.Add("audioPath", @"file:///" + objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["fileLocalPath"].ToString().Replace(@"/", @"\")
                            .Replace(@".wav", "_TempFile_" + iLatestNumber.ToString() + System.IO.Path.GetExtension(objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["fileLocalPath"].ToString())));
                        hashMap.Add("checksum", objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["fileChecksum"].ToString());
                        hashMap.Add("hotspotId", Convert.ToInt32(objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["HotSpotID"]));
                        hashMap.Add("object_id", Convert.ToInt32(objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["objectID"]));
                        hashMap.Add("page_title", objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["pageTitle"].ToString());
                        hashMap.Add("product_id", Convert.ToInt32(objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["productID"]));
                        // For example, page p1, hotspot 7 and path a/p1-7.wav give the resource
                        // name p1-7.wav.
                        hashMap.Add("resourceName", objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["pageTitle"]?.ToString()
                            + "-"
                            + objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["HotSpotID"]?.ToString()
                            + System.IO.Path.GetExtension(objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["fileLocalPath"].ToString()));
                        string strStatus = objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["resourceStatus"].ToString();
                        // A missing resourceStatus is reported as STR_STATUS_NOT_SUBMIT.
                        strStatus = string.IsNullOrEmpty(strStatus) ? STR_STATUS_NOT_SUBMIT : strStatus;

                         hashMap.Add("status", strStatus);
                        hashMap.Add("userName", objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[i]["userID"].ToString());

                        lsProductResource.Add(hashMap);
                    }
                }

                string strProductResourcesJSON = JsonConvert.SerializeObject(lsProductResource);

                _strProductResourcesTecherSubmissionData = "{\"audio\":{\"code\":200,\"diagMessage\":\"Success\",\"pageLevelResponseSOList\":" + strProductResourcesJSON + "}}";
            }
            catch (Exception ex)
            {
                // On failure the field receives the bare array of the entries built so far,
                // without the envelope. Because even an empty array is non-empty text,
                // SendProductResourcesData still treats it as ready data.
                _strProductResourcesTecherSubmissionData = JsonConvert.SerializeObject(lsProductResource);
                HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : PrepareProductResourceTeacherSubmissionJSON() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void UnblockReaderUI(bool bCloseBrowser)
        {
            // Copies the delegate first, so a handler removed between the null check and the call
            // cannot cause a null invocation.
            EventHandler<MReadBrowserEventArgs> objUnblockUI = UnblockUI;

            if (objUnblockUI != null)
            {
                MReadBrowserEventArgs e = new MReadBrowserEventArgs
                {
                    CloseBrowser = bCloseBrowser
                };
                objUnblockUI(this, e);
            }
        }

        /**
        * This method is listener invoked when product resource data is uploaded on server sucessfully.
        */
        private void OnUploadComplete(object sender, EventArgs e)
        {
            // Detaches both handlers from this uploader before the result is processed.
            FileUploader objFileUploader = (FileUploader)sender;
            objFileUploader.UploadComplete -= OnUploadComplete;
            objFileUploader.UploadError -= OnUploadError;

            // The resource is read back from the hashtable and key that
            // UploadProductResourceOnServer gave to the uploader.
            ProductResource objProductResource = (ProductResource)objFileUploader.Data[objFileUploader.Key];

            // An empty type or type "1" updates the plain resource row, and type "2" updates the
            // teacher-submission row; paths are written in forward-slash form to match the stored
            // rows. Any other type skips the database update.
            if (string.IsNullOrEmpty(objProductResource.ResourceType.ToString()) || objProductResource.ResourceType.Equals("1"))
            {
                DatabaseManager.Instance.UpdateOnProductResourceUploaded(objProductResource.UserID, objProductResource.ProductID, objProductResource.PageTitle, objProductResource.ActionType, objProductResource.ResourceType, objProductResource.FileLocalPath.Replace(@"\", @"/"),
                    objProductResource.ObjectID.ToString());
            }
            else if (objProductResource.ResourceType.Equals("2"))
            {
                DatabaseManager.Instance.UpdateOnProductResourceTeacherSubmissionUploaded(objProductResource.UserID, objProductResource.ProductID, objProductResource.ActionType, objProductResource.ResourceType,
                    objProductResource.FileLocalPath.Replace(@"\", @"/"), objProductResource.ObjectID.ToString(), objProductResource.HotSpotID.ToString());
            }
            // Runs for every completed upload, whether or not a database update was made.
            OnProducteResourceDeletedOrUploaded();
        }

        /**
         * This method is listener invoked when error occurrd while uploading product resource data on server. 
         */
        private void OnUploadError(object sender, EventArgs e)
        {
            FileUploader objFileUploader = (FileUploader)sender;
            objFileUploader.UploadComplete -= OnUploadComplete;
            objFileUploader.UploadError -= OnUploadError;
            // The database is left unchanged on error, but the shared follow-up still runs so that
            // whatever is waiting on the operation can go on.
            OnProducteResourceDeletedOrUploaded();
        }

        /**
        * This method is listener invoked when product resource data is deleted on server sucessfully.
        */
        private void OnDeleteComplete(object sender, EventArgs e)
        {
            try
            {
                FileDeleter objFileDeleter = (FileDeleter)sender;

                // An empty HotSpotID or type "1" removes the plain resource row; type "2" with a
                // hotspot removes the teacher-submission row.
                if (string.IsNullOrEmpty(objFileDeleter.HotSpotID?.ToString()) || objFileDeleter.ResourceType.Equals("1"))
                {
                    DatabaseManager.Instance.DeleteProductResource(LoginVM.Instance.UserName, objFileDeleter.ProductID, objFileDeleter.ObjectID, objFileDeleter.ResourceType, true, true);
                }
                else if (objFileDeleter.ResourceType.Equals("2"))
                {
                    DatabaseManager.Instance.DeleteProductResourceTeacherSubmission(LoginVM.Instance.UserName, objFileDeleter.ProductID, objFileDeleter.ObjectID, objFileDeleter.HotSpotID, objFileDeleter.ResourceType, true, true);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : OnDeleteComplete() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            finally
            {
                // In the finally block, so the follow-up runs even when the database delete
                // throws.
                OnProducteResourceDeletedOrUploaded();
            }
        }

        /**
        * This method is listener invoked when error occurrd while deleting product resource data on server. 
        */
        private void OnDeleteError(object sender, EventArgs e)
        {
            // A failed server delete leaves the local row in place and only runs the shared
            // follow-up.
            OnProducteResourceDeletedOrUploaded();
        }

        /**
         * This method deletes IPB product resource(audio)
         */
        private void DeleteProductResourceFromServer(System.Collections.Hashtable objHashTable, string strKey)
        {
            StringBuilder sbDeleteURL = null;
            string strFilePath = string.Empty;

            // The resource type decides the local file name and the URL template: "1" uses
            // <pageTitle>.wav, and "2" uses <pageTitle>-<HotSpotID>.wav.
            ProductResource objProductResource = (ProductResource)objHashTable[strKey];

            if (objProductResource.ResourceType.Equals("1"))
            {
                strFilePath = Config.ProductSessionDataPath + _objProductViewModel.ID + @"\UserData\" + LoginVM.Instance.UserName + @"\AudioRecordings\" + objProductResource.PageTitle.ToString() + ".wav";

                // The configured template's bracketed placeholders are replaced in turn; for
                // example, [PRODUCTID] becomes the resource's ProductID.
                sbDeleteURL = new StringBuilder(Config.ProductResourceDeleteURL);
                sbDeleteURL.Replace("[PRODUCTID]", objProductResource.ProductID);
                sbDeleteURL.Replace("[OBJECT_ID]", objProductResource.ObjectID);
                sbDeleteURL.Replace("[TOKEN]", LoginVM.Instance.Token);
                sbDeleteURL.Replace("[PAGE_TITLE]", objProductResource.PageTitle);
                sbDeleteURL.Replace("[RESOURCE_TYPE]", objProductResource.ResourceType);
                sbDeleteURL.Replace("[ACTION]", objProductResource.ActionType);
                sbDeleteURL.Replace("[TOKEN]", LoginVM.Instance.Token);
            }
            else if (objProductResource.ResourceType.Equals("2"))
            {
                strFilePath = Config.ProductSessionDataPath + _objProductViewModel.ID + @"\UserData\" + LoginVM.Instance.UserName + @"\AudioRecordings\" + objProductResource.PageTitle.ToString() + "-" + objProductResource.HotSpotID + ".wav";

                sbDeleteURL = new StringBuilder(Config.ProductResourceTeacherSubmissionURL);
                sbDeleteURL.Replace("[PRODUCTID]", objProductResource.ProductID);
                sbDeleteURL.Replace("[OBJECT_ID]", objProductResource.ObjectID);
                sbDeleteURL.Replace("[HOT_SPOT_ID]", objProductResource.HotSpotID);
                sbDeleteURL.Replace("[PAGE_TITLE]", objProductResource.PageTitle);
                sbDeleteURL.Replace("[RESOURCE_TYPE]", objProductResource.ResourceType);
                sbDeleteURL.Replace("[ACTION]", objProductResource.ActionType);
                sbDeleteURL.Replace("[TOKEN]", LoginVM.Instance.Token);
            }

            // For any other resource type, neither value is set, so no deleter is created and no
            // completion handler runs.
            if (sbDeleteURL != null && !string.IsNullOrEmpty(strFilePath))
            {
                FileDeleter objFileDeleter = new FileDeleter(sbDeleteURL.ToString(),
                    objProductResource.ObjectID,
                    objProductResource.HotSpotID,
                    objProductResource.ResourceType,
                    strFilePath, objProductResource.ProductID.ToString());

                objFileDeleter.DeleteComplete += OnDeleteComplete;
                objFileDeleter.DeleteError += OnDeleteError;
                // The result comes back through OnDeleteComplete or OnDeleteError, and both end in
                // OnProducteResourceDeletedOrUploaded.
                objFileDeleter.DeleteFile();
            }
        }

        /**
         * This method upload IPB product resource(audio)
         */
        private void UploadProductResourceOnServer(System.Collections.Hashtable objHashTable, string strKey)
        {
            StringBuilder sbUploadURL = null;

            ProductResource objProductResource = (ProductResource)objHashTable[strKey];

            if (objProductResource.ResourceType.Equals("1"))
            {
                // A resource whose file no longer exists is not uploaded; its local database row
                // is deleted instead, and with no URL built no upload callback will follow.
                if (File.Exists(objProductResource.FileLocalPath))
                {
                    sbUploadURL = new StringBuilder(Config.ProductResourceUploadURL);
                    sbUploadURL.Replace("[PRODUCTID]", objProductResource.ProductID);
                    sbUploadURL.Replace("[OBJECT_ID]", objProductResource.ObjectID);
                    sbUploadURL.Replace("[PAGE_TITLE]", objProductResource.PageTitle);
                    sbUploadURL.Replace("[RESOURCE_TYPE]", objProductResource.ResourceType);
                    sbUploadURL.Replace("[ACTION]", objProductResource.ActionType);
                    sbUploadURL.Replace("[TOKEN]", LoginVM.Instance.Token);
                }
                else
                {
                    DatabaseManager.Instance.DeleteProductResource(LoginVM.Instance.UserName, GetValidID(_objProductViewModel), objProductResource.ObjectID, objProductResource.ResourceType, false, true);
                }
            }
            else if (objProductResource.ResourceType.Equals("2"))
            {
                if (File.Exists(objProductResource.FileLocalPath))
                {
                    // The teacher-submission template also takes the hotspot id and the status.
                    sbUploadURL = new StringBuilder(Config.ProductResourceTeacherSubmissionUploadURL);
                    sbUploadURL.Replace("[PRODUCTID]", objProductResource.ProductID);
                    sbUploadURL.Replace("[OBJECT_ID]", objProductResource.ObjectID);
                    sbUploadURL.Replace("[PAGE_TITLE]", objProductResource.PageTitle);
                    sbUploadURL.Replace("[RESOURCE_TYPE]", objProductResource.ResourceType);
                    sbUploadURL.Replace("[ACTION]", objProductResource.ActionType);
                    sbUploadURL.Replace("[TOKEN]", LoginVM.Instance.Token);
                    sbUploadURL.Replace("[HOT_SPOT_ID]", objProductResource.HotSpotID);
                    sbUploadURL.Replace("[STATUS]", objProductResource.Status);
                }
                else
                {
                    DatabaseManager.Instance.DeleteProductResourceTeacherSubmission(LoginVM.Instance.UserName, GetValidID(_objProductViewModel),
                        objProductResource.ObjectID, objProductResource.HotSpotID, objProductResource.ResourceType, false, true);
                }
            }

            if (sbUploadURL != null)
            {
                // The path is given in backslash form with the MIME type audio/x-wav; the
                // hashtable and key let OnUploadComplete recover the resource.
                FileUploader objFileUploader = new FileUploader(sbUploadURL.ToString(), objProductResource.FileLocalPath.Replace(@"/", @"\"), "audio/x-wav", objHashTable, strKey);
                objFileUploader.UploadComplete += OnUploadComplete;
                objFileUploader.UploadError += OnUploadError;
                objFileUploader.Upload();
            }
        }


        /**
         * This method checks JSON is blank or not. 
         * If both JSON are not blank then both JSON are sent to the reader.
         * If only teacher submission product resource JSON is not blank then it is sent to the reader.
         * In each case UnblockReaderUI() method is invoked to unblock UI.
         */
        private void SendProductResourcesData()
        {
            // Once the product resource data has been sent, later calls only clear the pending
            // response methods and data, so the reader gets that data at most once until the flag
            // is reset.
            if (_bProductResourcesDataSent)
            {
                ProductResourcesDataResponseMethod = string.Empty;
                _strProductResourcesData = string.Empty;

                ProductResourcesTeacherSubmissionDataResponseMethod = string.Empty;
                _strProductResourcesTecherSubmissionData = string.Empty;
                return;
            }

            bool bProductResourcesSynch = false;
            if (!Config.ReadOnlyMode)
            {
                // Resource sync applies only outside read-only mode and only for the three learner
                // user types listed.
                bProductResourcesSynch = LoginVM.Instance.UserTypeInJSON.Equals("LEARNER") || LoginVM.Instance.UserTypeInJSON.Equals("IND_LEARNER") || LoginVM.Instance.UserTypeInJSON.Equals("IND_USER");
            }

            // When both kinds have a response method and data ready, both are sent together and
            // the UI is unblocked.
            if ((!string.IsNullOrEmpty(ProductResourcesDataResponseMethod) && !string.IsNullOrEmpty(_strProductResourcesData)
               && (!string.IsNullOrEmpty(ProductResourcesTeacherSubmissionDataResponseMethod) && !string.IsNullOrEmpty(_strProductResourcesTecherSubmissionData))))
            {
                InvokeEventWithProductResourcesData();

                UnblockReaderUI(false);
                return;
            }
            else if (!bProductResourcesSynch || !Config.SyncProductResources)
            {
                if (!string.IsNullOrEmpty(ProductResourcesTeacherSubmissionDataResponseMethod) && !string.IsNullOrEmpty(_strProductResourcesTecherSubmissionData))
                {
                    InvokeEventWithTeacherSubmissionData();

                    UnblockReaderUI(false);
                    return;
                }
            }

            // Product resource data is sent on its own only when teacher-submission sync is off.
            // After a send it is cleared and marked as sent, which turns later calls into the
            // reset branch above.
            if ((!string.IsNullOrEmpty(ProductResourcesDataResponseMethod) && !string.IsNullOrEmpty(_strProductResourcesData)) && !Config.SyncProductResourcesTeacherSubmission)
            {
                EventHandler<ReaderResponseEventArgs> objProductResourceDataReaderResponse = InvokeReaderMethodWithProductResourceData;
                if (objProductResourceDataReaderResponse != null)
                {
                    ReaderResponseEventArgs objReaderResponseEventArgs = new ReaderResponseEventArgs
                    {
                        Data = _strProductResourcesData,
                        ResponseFunction = ProductResourcesDataResponseMethod
                    };
                    objProductResourceDataReaderResponse(this, objReaderResponseEventArgs);

                    ProductResourcesDataResponseMethod = string.Empty;
                    _strProductResourcesData = string.Empty;
                    _bProductResourcesDataSent = true;
                }

                // The UI is unblocked even when no handler is subscribed and nothing was sent.
                UnblockReaderUI(false);
            }
            else if (!bProductResourcesSynch || !Config.SyncProductResources)
            {
                // With nothing sent and teacher-submission sync off, the UI is still unblocked;
                // with that sync on, this method leaves it blocked.
                if (!Config.SyncProductResourcesTeacherSubmission)
                {
                    UnblockReaderUI(false);
                }
            }
        }
        #endregion
    }
}
