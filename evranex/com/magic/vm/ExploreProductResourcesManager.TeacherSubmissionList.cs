/*
 * Turns a list of teacher submission records into ProductResource entries keyed by their audio
 * path, stores them in _objProductResourcesTeacherSubmissionList, and then calls
 * DownloadResources.
 */
using evranex.com.magic.vo;
using evranex.com.magic.config;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Path = System.IO.Path;


namespace evranex.com.magic.vm
{
    public partial class ExploreProductResourcesManager
    {
        private void CreateProductResourceTeacherSubmissionList(dynamic dynObj)
        {

           
            // An empty list skips rebuilding, so the stored list keeps its earlier entries, but
            // downloading still runs.
            if (dynObj.Count == 0 || dynObj.Count == null)
            {
                DownloadResources();
                return;
            }

            _objProductResourcesTeacherSubmissionList.Clear();
            foreach (dynamic d in dynObj){
                var productResource = new ProductResource();
                productResource.FileDownloadPath = d.audioPath.ToString().Trim();
                productResource.FileCheckSum = d.checksum.ToString().Trim();
                productResource.ObjectID = d.object_id.ToString().Trim();
                productResource.HotSpotID = d.hotspotId.ToString().Trim();
                productResource.PageTitle = d.page_title.ToString().Trim();
                productResource.ProductID = d.product_id.ToString().Trim();
                productResource.UserID = d.userName.ToString().Trim();
                productResource.Status = d.status.ToString().Trim();

                var fileTYpe = "";

                fileTYpe = Path.GetFileName(d.audioPath.ToString());
                // Keeps the file name up to its extension plus four characters, so "a.wav" gives 1
                // + 4 = 5 and stays "a.wav".
                fileTYpe = fileTYpe.Substring(0, (fileTYpe.IndexOf(Path.GetExtension(d.audioPath.ToString().Trim())) + 4));

                string productFolder = d.product_id.ToString();
                string userFolder = d.userName.ToString();
                // Entries whose product or user value fails IsSinglePathSegment are left out, so
                // they are never downloaded.
                if (!IsSinglePathSegment(productFolder) || !IsSinglePathSegment(userFolder))
                {
                    continue;
                }

                // The local path is the session data folder, then product, UserData, user,
                // AudioRecordings and the file name.
                productResource.FileLocalPath = Config.ProductSessionDataPath + productFolder + "\\UserData\\" + userFolder + "\\AudioRecordings\\" + fileTYpe;

                // The key is the untrimmed audio path.
                _objProductResourcesTeacherSubmissionList.Add(new KeyValuePair<String, ProductResource>(d.audioPath.ToString(), productResource));
            }
            DownloadResources();
        }
    }
}
