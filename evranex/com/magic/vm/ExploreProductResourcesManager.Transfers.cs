/*
 * Synchronises a user's audio recordings for the current product between the local database, the
 * AudioRecordings folder and the server. DownloadResources first reconciles the regular and
 * teacher-submission resource lists against their database rows. Stale rows and their files are
 * deleted, and entries already on disk with a matching checksum are dropped; then one asynchronous
 * download starts for each remaining entry. Each DownloadCompleted inserts a database row and
 * advances the shared _iTotalFilesDownloaded counter. The completion that makes the counter equal
 * _objList.Count, or an empty list at the start, triggers PrepareJSON, which builds two JSON
 * payloads from the database and sends them. The upload and delete helpers fill configured URL
 * templates and start a FileUploader or FileDeleter; their callbacks update the table chosen by
 * resource type "1" or "2", then call OnProducteResourceDeletedOrUploaded.
 */
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.utils;
using evranex.com.magic.vo;
using model.com.magic.model;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace evranex.com.magic.vm
{
    public partial class ExploreProductResourcesManager
    {
        /// <summary>
        /// Entry point of the download pass. The counter is reset before any download starts
        /// because DownloadCompleted compares it with _objList.Count to detect the last file.
        /// </summary>
        private void DownloadResources()
        {
            _iTotalFilesDownloaded = 0;
            // Creates the per-product, per-user AudioRecordings folder when it is absent;
            // Directory.CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(Config.ProductSessionDataPath + "\\" + _objExploreProductViewModel.ID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings"))
            {
                Directory.CreateDirectory(Config.ProductSessionDataPath + "\\" + _objExploreProductViewModel.ID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings");
            }
            // Order matters: each validation prunes its own list, so only entries not already
            // present locally with a matching checksum reach the concatenation below.
            ValidataProductResourcesList();
            ValidataProductResourcesTeacherSubmissionList();
            // Regular entries come first, then teacher submissions; this combined snapshot in
            // _objList is what DownloadCompleted searches by URL and counts against.
            var concatlist = _objProductResourcesList.Concat(_objProductResourcesTeacherSubmissionList);
            _objList = concatlist.ToList();
            for (int iCount = 0; iCount < _objList.Count; iCount++)
            {
                // Each entry starts its own asynchronous download at once and nothing waits here;
                // the product id travels along so a retry can reuse it.
                DownloadProductResource(_objList[iCount].Value.FileDownloadPath, _objList[iCount].Value.FileLocalPath, _objList[iCount].Value.ProductID.ToString());
            }

            // With nothing to download no DownloadCompleted will ever fire, so the JSON is
            // prepared and sent here; otherwise the last completion does it.
            if (_objList.Count == 0)
            {
                PrepareJSON();
            }
        }

        /// <summary>
        /// Reconciles the teacher-submission table with _objProductResourcesTeacherSubmissionList
        /// in two passes over one DataSet fetched at the start. The first pass deletes database
        /// rows, and their files, that no list entry accounts for. The second removes from the list
        /// each entry already stored locally with the same checksum, leaving only entries that
        /// still need downloading.
        /// </summary>
        private void ValidataProductResourcesTeacherSubmissionList()
        {
            DataSet objDataSet = DatabaseManager.Instance.FetchProductResourceTeacherSubmissionData(_objExploreProductViewModel.ID, LoginVM.Instance.UserName, "");

            bool bPageTitle, bFileLocalPath, bFileCheckSum, bIsDirty, bFound;

            // First pass: a row is kept only when some list entry has the same page title and
            // local path and the row's isDirty column reads true after trimming and lower-casing.
            // List paths use backslashes while the column holds forward slashes, so the list path
            // is converted before comparing; e.g. C:\a\p1.wav matches C:/a/p1.wav.
            for (int iDataSetRow = 0; iDataSetRow < objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows.Count; iDataSetRow++)
            {
                bFound = false;
                for (int iListRow = 0; iListRow < _objProductResourcesTeacherSubmissionList.Count; iListRow++)
                {
                    bPageTitle = objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iDataSetRow]["pageTitle"].ToString().Equals(_objProductResourcesTeacherSubmissionList[iListRow].Value.PageTitle.ToString());
                    bFileLocalPath = objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iDataSetRow]["fileLocalPath"].ToString().Equals(_objProductResourcesTeacherSubmissionList[iListRow].Value.FileLocalPath.ToString().Replace("\\", "/"));
                    bIsDirty = objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iDataSetRow]["isDirty"].ToString().Trim().ToLower().Equals("true");
                    if (VerifyConditions(bPageTitle, bFileLocalPath, bIsDirty))
                    {
                        bFound = true;
                        break;
                    }
                }
                // Runs once per row after the inner search and acts only when no matching entry
                // was found.
                DeleteResources(bFound, objDataSet, iDataSetRow);
            }
            // Second pass: an entry is dropped when a row matches its title, path and checksum and
            // the file exists at the list's own path, so an intact local copy is not fetched
            // again.
            for (int iListRow = 0; iListRow < _objProductResourcesTeacherSubmissionList.Count; iListRow++)
            {
                bFound = false;
                for (int iDataSetRow = 0; iDataSetRow < objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows.Count; iDataSetRow++)
                {
                    bPageTitle = objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iDataSetRow]["pageTitle"].ToString().Equals(_objProductResourcesTeacherSubmissionList[iListRow].Value.PageTitle.ToString());
                    bFileLocalPath = objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iDataSetRow]["fileLocalPath"].ToString().Equals(_objProductResourcesTeacherSubmissionList[iListRow].Value.FileLocalPath.ToString().Replace("\\", "/"));
                    bFileCheckSum = objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iDataSetRow]["fileCheckSum"].ToString().Equals(_objProductResourcesTeacherSubmissionList[iListRow].Value.FileCheckSum.ToString());
                    if (bPageTitle && bFileLocalPath && File.Exists(_objProductResourcesTeacherSubmissionList[iListRow].Value.FileLocalPath.ToString()) && bFileCheckSum)
                    {
                        bFound = true;
                        break;
                    }
                }
                if (bFound)
                {
                    // Removing shifts later entries down one index, so the counter steps back to
                    // revisit the same slot. E.g. removing index 2 of 5 moves the old index 3 to
                    // 2, and the loop increment returns to 2; without the step back that entry
                    // would be skipped.
                    _objProductResourcesTeacherSubmissionList.Remove(_objProductResourcesTeacherSubmissionList[iListRow]);
                    iListRow--;
                }
            }
        }

        /// <summary>
        /// Shared by both first passes: a database row counts as matched only when title, path and
        /// dirty flag all hold.
        /// </summary>
        private bool VerifyConditions(bool bPageTitle, bool bFileLocalPath, bool bIsDirty)
        {
            return bPageTitle && bFileLocalPath && bIsDirty;
        }

        /// <summary>
        /// Handles an unmatched teacher-submission row by deleting it from the database, including
        /// its hotspot id and resource type "2", and then deleting the file named by its
        /// fileLocalPath column. A failed file delete is logged under the caller's name and
        /// swallowed, so reconciliation continues with the next row.
        /// </summary>
        private void DeleteResources(bool bFound, DataSet objDataSet, int iDataSetRow)
        {
            if (!bFound)
            {
                DatabaseManager.Instance.DeleteProductResourceTeacherSubmission(LoginVM.Instance.UserName,
                    _objExploreProductViewModel.ID,
                    objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iDataSetRow]["objectID"].ToString(),
                    objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iDataSetRow]["HotSpotID"].ToString(), "2", true, false);
                try
                {
                    File.Delete(objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iDataSetRow]["fileLocalPath"].ToString());
                }
                catch (Exception copyingExp)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : ValidataProductResourcesTeacherSubmissionList() " + copyingExp.Message, copyingExp.StackTrace, Config.WriteLog);
                }
            }
        }

        /// <summary>
        /// Same two-pass reconciliation as the teacher-submission version, run on the
        /// AnnotationFilesData table and _objProductResourcesList without any hotspot id.
        /// </summary>
        private void ValidataProductResourcesList()
        {
            DataSet objDataSet = DatabaseManager.Instance.FetchProductResourceData(_objExploreProductViewModel.ID, LoginVM.Instance.UserName, "");

            bool bPageTitle, bFileLocalPath, bFileCheckSum, bFound, bIsDirty;

            // Rows that are not dirty, or that have no list entry with the same title and
            // forward-slash path, are removed by DeleteProductResources.
            for (int iDataSetRow = 0; iDataSetRow < objDataSet.Tables["AnnotationFilesData"].Rows.Count; iDataSetRow++)
            {
                bFound = false;
                for (int iListRow = 0; iListRow < _objProductResourcesList.Count; iListRow++)
                {
                    bPageTitle = objDataSet.Tables["AnnotationFilesData"].Rows[iDataSetRow]["pageTitle"].ToString().Equals(_objProductResourcesList[iListRow].Value.PageTitle.ToString());
                    bFileLocalPath = objDataSet.Tables["AnnotationFilesData"].Rows[iDataSetRow]["fileLocalPath"].ToString().Equals(_objProductResourcesList[iListRow].Value.FileLocalPath.ToString().Replace("\\", "/"));
                    bIsDirty = objDataSet.Tables["AnnotationFilesData"].Rows[iDataSetRow]["isDirty"].ToString().Trim().ToLower().Equals("true");
                    if (VerifyConditions(bPageTitle, bFileLocalPath, bIsDirty))
                    {
                        bFound = true;
                        break;
                    }
                }
                DeleteProductResources(bFound, objDataSet, iDataSetRow);
            }
            // List entries whose file exists and whose checksum matches a row are removed, so they
            // are not downloaded again.
            for (int iListRow = 0; iListRow < _objProductResourcesList.Count; iListRow++)
            {
                bFound = false;
                for (int iDataSetRow = 0; iDataSetRow < objDataSet.Tables["AnnotationFilesData"].Rows.Count; iDataSetRow++)
                {
                    bPageTitle = objDataSet.Tables["AnnotationFilesData"].Rows[iDataSetRow]["pageTitle"].ToString().Equals(_objProductResourcesList[iListRow].Value.PageTitle.ToString());
                    bFileLocalPath = objDataSet.Tables["AnnotationFilesData"].Rows[iDataSetRow]["fileLocalPath"].ToString().Equals(_objProductResourcesList[iListRow].Value.FileLocalPath.ToString().Replace("\\", "/"));
                    bFileCheckSum = objDataSet.Tables["AnnotationFilesData"].Rows[iDataSetRow]["fileCheckSum"].ToString().Equals(_objProductResourcesList[iListRow].Value.FileCheckSum.ToString());
                    if (bPageTitle && bFileLocalPath && File.Exists(_objProductResourcesList[iListRow].Value.FileLocalPath.ToString()) && bFileCheckSum)
                    {
                        bFound = true;
                        break;
                    }
                }
                if (bFound)
                {
                    // Steps back after removal so the entry that shifted into this index is still
                    // checked.
                    _objProductResourcesList.Remove(_objProductResourcesList[iListRow]);
                    iListRow--;
                }
            }
        }

        /// <summary>
        /// Counterpart of DeleteResources for regular resources: deletes the row by object id with
        /// resource type "1", then the local file. File errors are logged and not rethrown.
        /// </summary>
        private void DeleteProductResources(bool bFound, DataSet objDataSet, int iDataSetRow)
        {
            if (!bFound)
            {
                DatabaseManager.Instance.DeleteProductResource(LoginVM.Instance.UserName, _objExploreProductViewModel.ID, objDataSet.Tables["AnnotationFilesData"].Rows[iDataSetRow]["objectID"].ToString(), "1", true, false);
                try
                {
                    File.Delete(objDataSet.Tables["AnnotationFilesData"].Rows[iDataSetRow]["fileLocalPath"].ToString());
                }
                catch (Exception copyingExp)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : ValidataProductResourcesList() " + copyingExp.Message, copyingExp.StackTrace, Config.WriteLog);
                }
            }
        }

        /// <summary>
        /// Starts one download with a fresh downloader on every call, retries included. The
        /// DownloadParams object is the user token returned in both event args. It carries the URL
        /// used to find the list entry, plus the target path and product id needed to restart. new
        /// Uri throws on a malformed URL before the downloader is stored or started.
        /// </summary>
        private void DownloadProductResource(string strURL, string strLocation, string strProductID)
        {
            DownloadFileAsyncExtended objDownloadFileAsyncExtended = new DownloadFileAsyncExtended();
            objDownloadFileAsyncExtended.DownloadProgressChanged += new EventHandler<FileDownloadProgressChangedEventArgs>(DownloadProgressChanged);
            objDownloadFileAsyncExtended.DownloadCompleted += new EventHandler<FileDownloadCompletedEventArgs>(DownloadCompleted);
            DownloadParams param = new DownloadParams
            {
                Uri = new Uri(strURL),
                Path = strLocation,
                ExtraInfo = strProductID,
            };
            // _objWebClients keeps a reference to each downloader this method starts.
            _objWebClients.Add(objDownloadFileAsyncExtended);
            objDownloadFileAsyncExtended.DowloadFileAsync(strURL, strLocation, param, false, true);
        }

        /// <summary>
        /// Records the latest byte counts on the shared DownloadParams; DownloadCompleted compares
        /// them to tell a full download from an interrupted one. A bad token cast is logged, not
        /// thrown.
        /// </summary>
        private void DownloadProgressChanged(object sender, FileDownloadProgressChangedEventArgs e)
        {
            try
            {
                DownloadParams param = (DownloadParams)e.UserToken;
                param.TotalByte = e.TotalBytesToReceive;
                param.ReceivedByte = e.BytesReceived;
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DownloadProgressChanged() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Handles one finished transfer in one of three ways: a complete non-empty file gets a
        /// database row and is counted, a zero-byte result is only counted, and anything else is
        /// restarted. Exceptions are logged and not rethrown.
        /// </summary>
        private void DownloadCompleted(object sender, FileDownloadCompletedEventArgs e)
        {
            try
            {
                DownloadFileAsyncExtended webClient = (DownloadFileAsyncExtended)sender;
                DownloadParams param = (DownloadParams)e.UserToken;

                // Detaches the handlers so the finished downloader no longer calls back; a new
                // delegate over the same method and target compares equal, so -= removes the one
                // added in DownloadProductResource.
                webClient.DownloadProgressChanged -= new EventHandler<FileDownloadProgressChangedEventArgs>(DownloadProgressChanged);
                webClient.DownloadCompleted -= new EventHandler<FileDownloadCompletedEventArgs>(DownloadCompleted);

                // Complete download: bytes received equal the expected total and the total is
                // non-zero. The entry is found by matching its download path to the token's URL.
                // If none matches, Find returns a default pair with a null Value and the resulting
                // exception is logged by the catch below.
                if (param.ReceivedByte == param.TotalByte && param.TotalByte != 0)
                {
                    KeyValuePair<string, ProductResource> kv = _objList.Find(item => item.Value.FileDownloadPath.ToString() == param.Uri.ToString());

                    // An empty HotSpotID marks a regular resource stored with type "1"; any other
                    // value goes to the teacher-submission table with type "2" and the entry's
                    // status.
                    if (string.IsNullOrEmpty(kv.Value.HotSpotID))
                    {
                        DatabaseManager.Instance.InsertProductResourcesData(kv.Value.UserID, kv.Value.ProductID, kv.Value.ObjectID, "", kv.Value.PageTitle, kv.Value.FileDownloadPath, kv.Value.FileLocalPath, kv.Value.FileCheckSum, "INSERT", "1", "true");
                    }
                    else
                    {
                        DatabaseManager.Instance.InsertProductResourcesTeacherSubmissionData(kv.Value.UserID, kv.Value.ProductID, kv.Value.ObjectID, kv.Value.HotSpotID, "", kv.Value.PageTitle, kv.Value.FileDownloadPath, kv.Value.FileLocalPath, kv.Value.FileCheckSum, "INSERT", "2", kv.Value.Status, "true");
                    }

                    // The prefix increment counts this file before comparing. E.g. with three
                    // entries, completions raise the counter to 1, 2 and 3; only the third equals
                    // Count, so only then is the list cleared and the JSON prepared.
                    if (_objList.Count == ++_iTotalFilesDownloaded)
                    {
                        _objList.Clear();
                        PrepareJSON();
                    }
                }
                else if (param.ReceivedByte == param.TotalByte && param.TotalByte == 0)
                {
                    if (_objList.Count == ++_iTotalFilesDownloaded)
                    {
                        _objList.Clear();
                        PrepareJSON();
                    }
                }
                else
                {
                    // Any other outcome, such as a transfer that stopped short, restarts the same
                    // URL to the same path with a new downloader; the counter is not advanced, so
                    // the pass finishes only when the retry completes.
                    DownloadProductResource(param.Uri.ToString(), param.Path, param.ExtraInfo);
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : DownloadCompleted() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Runs after all downloads are done. Both builders scan the AudioRecordings folder for
        /// file names containing _TempFile_, so CreateTempFiles is called before them, and both
        /// payload strings are assigned before SendProductResourcesData is called.
        /// </summary>
        private void PrepareJSON()
        {
            CreateTempFiles(_objExploreProductViewModel.ID.ToString());
            PrepareProductResourcesJSON();
            PrepareProductResourceTeacherSubmissionJSON();
            SendProductResourcesData();
        }

        /// <summary>
        /// Builds _strProductResourcesData from the current AnnotationFilesData rows, not from the
        /// download list, so it reflects rows inserted by DownloadCompleted. Rows whose actionType
        /// is DELETE in any letter case are left out. An exception, such as a non-numeric suffix or
        /// id, abandons the whole payload and leaves the field holding its previous value.
        /// </summary>
        private void PrepareProductResourcesJSON()
        {
            int iPostfix;
            List<Hashtable> objHashTableList = new List<Hashtable>();
            try
            {
                DirectoryInfo directory = new DirectoryInfo(Config.ProductSessionDataPath + _objExploreProductViewModel.ID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\");

                FileInfo[] files = directory.GetFiles();
                DataSet objDataSet = DatabaseManager.Instance.FetchProductResourceData(_objExploreProductViewModel.ID, LoginVM.Instance.UserName, "");
                for (int iRowCounter = 0; iRowCounter < objDataSet.Tables["AnnotationFilesData"].Rows.Count; iRowCounter++)
                {
                    iPostfix = 0;
                    if (!objDataSet.Tables["AnnotationFilesData"].Rows[iRowCounter]["actionType"].ToString().ToUpper().Equals("DELETE"))
                    {
                        Hashtable objHashTable = new Hashtable();
                        // Finds the numeric suffix of this page's temp copy. The trailing
                        // _TempFile_ in the prefix keeps page p5 from matching p50's files. If
                        // several files match, the last one GetFiles returns wins; if none does,
                        // the suffix stays 0.
                        foreach (FileInfo file in files)
                        {
                            string strFile = objDataSet.Tables["AnnotationFilesData"].Rows[iRowCounter]["pageTitle"].ToString() + "_TempFile_";
                            if (Path.GetFileNameWithoutExtension(file.FullName).StartsWith(strFile, StringComparison.Ordinal))
                            {
                                // The text after the prefix must parse as an integer. E.g. for
                                // page p5 the prefix p5_TempFile_ is 12 characters, so file
                                // p5_TempFile_3.wav gives Substring(12) = 3.
                                iPostfix = Convert.ToInt32(Path.GetFileNameWithoutExtension(file.FullName).Substring(strFile.Length));
                            }
                        }
                        objHashTable.Add("audioPath", "file:///" + objDataSet.Tables["AnnotationFilesData"].Rows[iRowCounter]["fileLocalPath"].ToString().Replace("/", "\\").Replace(".wav", "_TempFile_" + iPostfix.ToString() + ".wav"));
                        objHashTable.Add("checksum", objDataSet.Tables["AnnotationFilesData"].Rows[iRowCounter]["fileChecksum"].ToString());
                        objHashTable.Add("object_id", Convert.ToInt32(objDataSet.Tables["AnnotationFilesData"].Rows[iRowCounter]["objectID"]));
                        objHashTable.Add("page_title", objDataSet.Tables["AnnotationFilesData"].Rows[iRowCounter]["pageTitle"].ToString());
                        objHashTable.Add("product_id", Convert.ToInt32(objDataSet.Tables["AnnotationFilesData"].Rows[iRowCounter]["productID"]));
                        objHashTable.Add("userName", objDataSet.Tables["AnnotationFilesData"].Rows[iRowCounter]["userID"].ToString());
                        objHashTableList.Add(objHashTable);
                    }
                }
                string strJson = JsonConvert.SerializeObject(objHashTableList);
                // The list is wrapped in a fixed success envelope under
                // audio.pageLevelResponseSOList.
                _strProductResourcesData = "{\"audio\":{\"code\":200,\"diagMessage\":\"Success\",\"pageLevelResponseSOList\":" + strJson + "}}";
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : PrepareProductResourcesJSON() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Same scan for the teacher-submission table, keyed by page title plus hotspot id, with
        /// added hotspotId, resourceName and status fields. On failure the catch stores the bare
        /// JSON array of the entries built so far, without the envelope used on success.
        /// </summary>
        private void PrepareProductResourceTeacherSubmissionJSON()
        {
            int iPostfix;
            List<Hashtable> objHashTableList = new List<Hashtable>();
            try
            {
                DirectoryInfo directory = new DirectoryInfo(Config.ProductSessionDataPath + _objExploreProductViewModel.ID + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\");

                FileInfo[] files = directory.GetFiles();
                DataSet objDataSet = DatabaseManager.Instance.FetchProductResourceTeacherSubmissionData(_objExploreProductViewModel.ID, LoginVM.Instance.UserName, "");
                for (int iRowCounter = 0; iRowCounter < objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows.Count; iRowCounter++)
                {
                    iPostfix = 0;
                    if (!objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["actionType"].ToString().ToUpper().Equals("DELETE"))
                    {
                        Hashtable objHashTable = new Hashtable();
                        foreach (FileInfo file in files)
                        {
                            // The prefix is <pageTitle>-<HotSpotID>_TempFile_, e.g. p5-7_TempFile_
                            // for hotspot 7 on page p5.
                            string strFile = objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["pageTitle"].ToString() + "-" + objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["HotSpotID"].ToString() + "_TempFile_";
                            if (Path.GetFileNameWithoutExtension(file.FullName).StartsWith(strFile, StringComparison.Ordinal))
                            {
                                // Replace strips every occurrence of the prefix, which equals
                                // taking the tail when the prefix appears once: p5-7_TempFile_2
                                // yields 2.
                                iPostfix = Convert.ToInt32(Path.GetFileNameWithoutExtension(file.FullName).Replace(strFile, ""));
                            }
                        }
                        // The .wav in the stored path becomes _TempFile_<n> plus the path's own
                        // extension, so p5-7.wav with suffix 2 yields p5-7_TempFile_2.wav. A path
                        // without .wav changes only in its slashes.
                        objHashTable.Add("audioPath", "file:///" + objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["fileLocalPath"].ToString().Replace("/", "\\").Replace(".wav", "_TempFile_" + iPostfix.ToString() + Path.GetExtension(objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["fileLocalPath"].ToString())));
                        objHashTable.Add("checksum", objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["fileChecksum"].ToString());
                        // Convert.ToInt32 throws on a non-numeric or DBNull hotspot id, which ends
                        // the whole build in the catch block.
                        objHashTable.Add("hotspotId", Convert.ToInt32(objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["HotSpotID"]));
                        objHashTable.Add("object_id", Convert.ToInt32(objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["objectID"]));
                        objHashTable.Add("page_title", objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["pageTitle"].ToString());
                        objHashTable.Add("product_id", Convert.ToInt32(objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["productID"]));
                        // resourceName is title-hotspot plus the stored file's extension, e.g.
                        // p5-7.wav; a DBNull column renders as empty text.
                        objHashTable.Add("resourceName", objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["pageTitle"]?.ToString() + "-" + objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["HotSpotID"]?.ToString() + Path.GetExtension(objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["fileLocalPath"].ToString()));
                        var status = objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["resourceStatus"].ToString();
                        // An empty or DBNull status column falls back to STR_STATUS_NOT_SUBMIT.
                        status = string.IsNullOrEmpty(status) ? STR_STATUS_NOT_SUBMIT : status;
                        objHashTable.Add("status", status);
                        objHashTable.Add("userName", objDataSet.Tables["AnnotationFilesDataTeacherSubmission"].Rows[iRowCounter]["userID"].ToString());
                        objHashTableList.Add(objHashTable);
                    }
                }
                string strJson = JsonConvert.SerializeObject(objHashTableList);
                _strProductResourcesTecherSubmissionData = "{\"audio\":{\"code\":200,\"diagMessage\":\"Success\",\"pageLevelResponseSOList\":" + strJson + "}}";
            }
            catch (Exception exp)
            {
                _strProductResourcesTecherSubmissionData = JsonConvert.SerializeObject(objHashTableList);
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : PrepareProductResourceTeacherSubmissionJSON() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Raises UnblockUI with the given CloseBrowser flag. The delegate is copied to a local
        /// first, so a handler removed on another thread between the null check and the call cannot
        /// cause a null invocation.
        /// </summary>
        private void UnblockReaderUI(bool bCloseBrowser)
        {
            EventHandler<MReadBrowserEventArgs> handle = UnblockUI;
            if (handle != null)
            {
                MReadBrowserEventArgs args = new MReadBrowserEventArgs
                {
                    CloseBrowser = bCloseBrowser,
                };
                handle(this, args);
            }
        }

        /// <summary>
        /// Completion callback for a FileUploader started in UploadProductResourceOnServer. The
        /// uploader carries the caller's hashtable and key, which recover the uploaded
        /// ProductResource. An empty or "1" resource type updates the regular table and "2" the
        /// teacher-submission table, using forward-slash paths to match the stored rows. The
        /// follow-up OnProducteResourceDeletedOrUploaded runs afterwards.
        /// </summary>
        private void OnUploadComplete(object sender, EventArgs e)
        {
            var uploadFileAsync = (FileUploader)sender;
            // Both handlers are detached first so the uploader holds no further reference back to
            // this manager.
            uploadFileAsync.UploadComplete -= OnUploadComplete;
            uploadFileAsync.UploadError -= OnUploadError;
            var strKey = uploadFileAsync.Key;
            var objHashTable = uploadFileAsync.Data;
            var resource = (ProductResource)objHashTable[strKey];
            if (string.IsNullOrEmpty(resource.ResourceType.ToString()) || resource.ResourceType.Equals("1"))
            {
                DatabaseManager.Instance.UpdateOnProductResourceUploaded(resource.UserID, resource.ProductID, resource.PageTitle, resource.ActionType, resource.ResourceType, resource.FileLocalPath.Replace("\\", "/"), resource.ObjectID.ToString());
            }
            else if (resource.ResourceType.Equals("2"))
            {
                DatabaseManager.Instance.UpdateOnProductResourceTeacherSubmissionUploaded(resource.UserID, resource.ProductID, resource.ActionType, resource.ResourceType, resource.FileLocalPath.Replace("\\", "/"), resource.ObjectID.ToString(), resource.HotSpotID.ToString());
            }
            OnProducteResourceDeletedOrUploaded();
        }

        /// <summary>
        /// A failed upload makes no database change, but OnProducteResourceDeletedOrUploaded is
        /// still called so the follow-up runs after failures too.
        /// </summary>
        private void OnUploadError(object sender, EventArgs e)
        {
            var uploadFileAsync = (FileUploader)sender;
            uploadFileAsync.UploadComplete -= OnUploadComplete;
            uploadFileAsync.UploadError -= OnUploadError;
            OnProducteResourceDeletedOrUploaded();
        }

        /// <summary>
        /// Completion callback for FileDeleter. An empty hotspot id or type "1" removes the regular
        /// row, otherwise type "2" removes the teacher-submission row; the finally block makes
        /// OnProducteResourceDeletedOrUploaded run even when the database call throws.
        /// </summary>
        private void OnDeleteComplete(object sender, EventArgs e)
        {
            try
            {
                var deleteFile = (FileDeleter)sender;
                if (string.IsNullOrEmpty(deleteFile.HotSpotID?.ToString()) || deleteFile.ResourceType.Equals("1"))
                {
                    DatabaseManager.Instance.DeleteProductResource(LoginVM.Instance.UserName, deleteFile.ProductID, deleteFile.ObjectID, deleteFile.ResourceType, true, true);
                }
                else if (deleteFile.ResourceType.Equals("2"))
                {
                    DatabaseManager.Instance.DeleteProductResourceTeacherSubmission(LoginVM.Instance.UserName, deleteFile.ProductID, deleteFile.ObjectID, deleteFile.HotSpotID, deleteFile.ResourceType, true, true);
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : OnDeleteComplete() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
            finally
            {
               OnProducteResourceDeletedOrUploaded();
            }
        }

        /// <summary>
        /// A failed server delete leaves the database untouched and only calls the follow-up.
        /// </summary>
        private void OnDeleteError(object sender, EventArgs e)
        {
            OnProducteResourceDeletedOrUploaded();
        }

        /// <summary>
        /// Builds the server delete request for the resource stored in objHashTable under strKey.
        /// Type "1" targets AudioRecordings\&lt;pageTitle&gt;.wav with the ProductResourceDeleteURL
        /// template, and type "2" targets &lt;pageTitle&gt;-&lt;hotspot&gt;.wav with the
        /// teacher-submission template. StringBuilder.Replace fills every occurrence of each [NAME]
        /// placeholder. Any other type leaves objUrl null, and nothing is sent.
        /// </summary>
        private void DeleteProductResourceFromServer(Hashtable objHashTable, String strKey)
        {
            StringBuilder objUrl = null;
            string strLocalFilePath = string.Empty;
            ProductResource objProductResource = (ProductResource)objHashTable[strKey];
            if (objProductResource.ResourceType.Equals("1"))
            {
                strLocalFilePath = Config.ProductSessionDataPath + objProductResource.ProductID.ToString() + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\" + objProductResource.PageTitle.ToString() + ".wav";
                objUrl = new StringBuilder(Config.ProductResourceDeleteURL);
                objUrl.Replace("[PRODUCTID]", objProductResource.ProductID);
                objUrl.Replace("[OBJECT_ID]", objProductResource.ObjectID);
                objUrl.Replace("[TOKEN]", LoginVM.Instance.Token);
                objUrl.Replace("[PAGE_TITLE]", objProductResource.PageTitle);
                objUrl.Replace("[RESOURCE_TYPE]", objProductResource.ResourceType);
                objUrl.Replace("[ACTION]", objProductResource.ActionType);
                objUrl.Replace("[TOKEN]", LoginVM.Instance.Token);
            }
            else if (objProductResource.ResourceType.Equals("2"))
            {
                strLocalFilePath = Config.ProductSessionDataPath + objProductResource.ProductID.ToString() + "\\UserData\\" + LoginVM.Instance.UserName + "\\AudioRecordings\\" + objProductResource.PageTitle.ToString() + "-" + objProductResource.HotSpotID + ".wav";
                objUrl = new StringBuilder(Config.ProductResourceTeacherSubmissionURL);
                objUrl.Replace("[PRODUCTID]", objProductResource.ProductID);
                objUrl.Replace("[OBJECT_ID]", objProductResource.ObjectID);
                objUrl.Replace("[HOT_SPOT_ID]", objProductResource.HotSpotID);
                objUrl.Replace("[PAGE_TITLE]", objProductResource.PageTitle);
                objUrl.Replace("[RESOURCE_TYPE]", objProductResource.ResourceType);
                objUrl.Replace("[ACTION]", objProductResource.ActionType);
                objUrl.Replace("[TOKEN]", LoginVM.Instance.Token);
            }
            // The handlers are attached before DeleteFile is called, so even an event raised
            // during that call reaches them.
            if (objUrl != null && !string.IsNullOrEmpty(strLocalFilePath))
            {
                var deleteFile = new FileDeleter(objUrl.ToString(), objProductResource.ObjectID, objProductResource.HotSpotID, objProductResource.ResourceType, strLocalFilePath, objProductResource.ProductID.ToString());
                deleteFile.DeleteComplete += OnDeleteComplete;
                deleteFile.DeleteError += OnDeleteError;
                deleteFile.DeleteFile();
            }
        }

        /// <summary>
        /// Starts an upload for one resource only when its local file exists. A missing file
        /// instead deletes that object's database row, using the view model's product id, and
        /// leaves objUrl null so no upload starts. Type "2" also fills the hotspot and status
        /// placeholders.
        /// </summary>
        private void UploadProductResourceOnServer(Hashtable objHashTable, String strKey)
        {
            StringBuilder objUrl = null;
            ProductResource objProductResource = (ProductResource)objHashTable[strKey];
            if (objProductResource.ResourceType.Equals("1"))
            {
                if (File.Exists(objProductResource.FileLocalPath))
                {
                    objUrl = new StringBuilder(Config.ProductResourceUploadURL);
                    objUrl.Replace("[PRODUCTID]", objProductResource.ProductID);
                    objUrl.Replace("[OBJECT_ID]", objProductResource.ObjectID);
                    objUrl.Replace("[PAGE_TITLE]", objProductResource.PageTitle);
                    objUrl.Replace("[RESOURCE_TYPE]", objProductResource.ResourceType);
                    objUrl.Replace("[ACTION]", objProductResource.ActionType);
                    objUrl.Replace("[TOKEN]", LoginVM.Instance.Token);
                }
                else
                {
                    DatabaseManager.Instance.DeleteProductResource(LoginVM.Instance.UserName, _objExploreProductViewModel.ID, objProductResource.ObjectID, objProductResource.ResourceType, false, true);
                }
            }
            else if (objProductResource.ResourceType.Equals("2"))
            {
                if (File.Exists(objProductResource.FileLocalPath))
                {
                    objUrl = new StringBuilder(Config.ProductResourceTeacherSubmissionUploadURL);
                    objUrl.Replace("[PRODUCTID]", objProductResource.ProductID);
                    objUrl.Replace("[OBJECT_ID]", objProductResource.ObjectID);
                    objUrl.Replace("[PAGE_TITLE]", objProductResource.PageTitle);
                    objUrl.Replace("[RESOURCE_TYPE]", objProductResource.ResourceType);
                    objUrl.Replace("[ACTION]", objProductResource.ActionType);
                    objUrl.Replace("[TOKEN]", LoginVM.Instance.Token);
                    objUrl.Replace("[HOT_SPOT_ID]", objProductResource.HotSpotID);
                    objUrl.Replace("[STATUS]", objProductResource.Status);
                }
                else
                {
                    DatabaseManager.Instance.DeleteProductResourceTeacherSubmission(LoginVM.Instance.UserName, _objExploreProductViewModel.ID, objProductResource.ObjectID, objProductResource.HotSpotID, objProductResource.ResourceType, false, true);
                }
            }
            if (objUrl != null)
            {
                // The file is sent as audio/x-wav from a backslash path; the hashtable and key
                // travel with the uploader so OnUploadComplete can find the resource again.
                var uploadFileAsync = new FileUploader(objUrl.ToString(), objProductResource.FileLocalPath.Replace("/", "\\"), "audio/x-wav", objHashTable, strKey);
                uploadFileAsync.UploadComplete += OnUploadComplete;
                uploadFileAsync.UploadError += OnUploadError;
                uploadFileAsync.Upload();
            }
        }
    }
}
