/*
 * Turns a dynamic JSON array of teacher submissions into audio downloads, then calls
 * DownloadResources. Each entry becomes a ProductResource, keyed by its audio path, whose local
 * file goes in the submitting user's AudioRecordings folder under the product's UserData folder.
 * Entries whose user name does not resolve to a direct subfolder of UserData are skipped.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using HtmlAgilityPack;
using System.IO;
using System.IO.Compression;
using System.Windows.Threading;
using evranex.com.magic.vo;
using evranex.com.magic.config;

namespace evranex.com.magic.vm {
    public partial class ProductResourcesManager {
        private void CreateProductResourceTeacherSubmissionList(dynamic dynObj) {
            // An empty array goes straight to DownloadResources without clearing, so the previous
            // list stays in place.
            if (dynObj.Count == 0 || dynObj.Count == null) {
                DownloadResources();
                return;
            }
            else _objProductResourcesTeacherSubmissionList.Clear();

            foreach (dynamic d in dynObj) {
                ProductResource p = new ProductResource();
                p.FileDownloadPath = d.audioPath.ToString().Trim().ToString();
                p.FileCheckSum = d.checksum.ToString().Trim().ToString();
                p.ObjectID = d.object_id.ToString().Trim().ToString();
                p.HotSpotID = d.hotspotId.ToString().Trim().ToString();
                p.PageTitle = d.page_title.ToString().Trim().ToString();
                p.ProductID = d.product_id.ToString().Trim().ToString();
                p.UserID = d.userName.ToString().Trim().ToString();
                p.Status = d.status.ToString().Trim().ToString();

                string userDataRoot = Config.ProductSessionDataPath + _objProductViewModel.ID + "\\UserData\\";
                // Rejects names such as "..\\x" or "a\\b", which would leave UserData or nest
                // deeper, keeping the local path exactly one folder below it.
                if (!IsDirectChildFolder(userDataRoot, d.userName.ToString())) {
                    continue;
                }

                ProductResource p1 = p;
                string fileName = Path.GetFileName(d.audioPath.ToString());
                // Cuts the name four characters past where the extension starts, which fits a
                // three-letter extension. For example, "rec.mp3?x=1" has the extension ".mp3?x=1"
                // at index 3, so it becomes "rec.mp3".
                fileName = fileName.Substring(0, fileName.IndexOf(Path.GetExtension(d.audioPath.ToString().Trim())) + 4);
                p1.FileLocalPath = userDataRoot + d.userName.ToString() + "\\AudioRecordings\\" + fileName;

                _objProductResourcesTeacherSubmissionList.Add(new KeyValuePair<string, ProductResource>(d.audioPath.ToString(), p1));
            }

            DownloadResources();
        }

        /// <summary>
        /// Resolves both paths fully and drops trailing separators. It then compares the child's
        /// parent with the root, ignoring case. Null or empty names fail.
        /// </summary>
        private static bool IsDirectChildFolder(string baseFolder, string name) {
            if (string.IsNullOrEmpty(name)) return false;
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string child = Path.GetFullPath(Path.Combine(baseFolder, name)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string parent = Path.GetDirectoryName(child);
            return parent != null && string.Equals(parent, root, StringComparison.OrdinalIgnoreCase);
        }
    }    
}
