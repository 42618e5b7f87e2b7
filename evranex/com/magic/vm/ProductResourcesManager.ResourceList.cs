/*
 * Turns a dynamic list of recording records into ProductResource entries keyed by download path.
 * Each entry gets a local path under the product's per-user AudioRecordings folder. Records whose
 * user name can't serve as a single folder name are skipped. Afterwards the submit-to-teacher info
 * for the product is requested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using evranex.com.magic.vo;
using evranex.com.magic.model;
using evranex.com.magic.config;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// This class allows to manage all the Resources of a given Product.
    /// </summary>
    public partial class ProductResourcesManager
    {
        #region methods

        private void CreateProductResourceList(dynamic dynObj)
        {
            // On an empty payload the info request is still made, but the existing list is
            // returned untouched rather than cleared.
            if (dynObj.Count == 0 || dynObj.Count == null)
            {
                ServiceManager.Instance.GetProductResourcesSubmitToTeacherInfo(GetValidID(_objProductViewModel), LoginVM.Instance.Token, LoginVM.Instance.UserName);
                return;
            }

            _objProductResourcesList.Clear();

            foreach (var item in dynObj)
            {
                ProductResource objResource = new ProductResource
                {
                    FileDownloadPath = item.audioPath.ToString().Trim(), //file url
                    FileCheckSum = item.checksum.ToString().Trim(), //file check_sum
                    ObjectID = item.object_id.ToString().Trim(),
                    PageTitle = item.page_title.ToString().Trim(),
                    ProductID = item.product_id.ToString().Trim(),
                    UserID = item.userName.ToString().Trim()
                };

                string userFolder = item.userName.ToString();
                // The user name becomes a path segment, so it is checked before the local path is
                // built.
                if (!IsSingleFolderName(userFolder))
                {
                    continue;
                }

                string newFilePath = Path.GetFileName(item.audioPath.ToString());
                // Drops anything after the first ".wav", so "take1.wav?v=2" becomes "take1.wav".
                int wavIndex = newFilePath.IndexOf(".wav");
                if (wavIndex >= 0)
                {
                    newFilePath = newFilePath.Substring(0, wavIndex + 4);
                }
                objResource.FileLocalPath = config.Config.ProductSessionDataPath + _objProductViewModel.ID + "\\UserData\\" + userFolder + "\\AudioRecordings\\" + newFilePath; //local file path

                // The key is the untrimmed audioPath, while FileDownloadPath holds the trimmed
                // one.
                _objProductResourcesList.Add(new KeyValuePair<string, ProductResource>(item.audioPath.ToString(), objResource));
            }

            ServiceManager.Instance.GetProductResourcesSubmitToTeacherInfo(GetValidID(_objProductViewModel), LoginVM.Instance.Token, LoginVM.Instance.UserName);
        }

        private static bool IsSingleFolderName(string name)
        {
            // The invalid file name characters include the path separator '/', so a name like
            // "a/b" fails here.
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return false;
            }
            // Rejects names made only of dots and spaces, such as "..", which would point at a
            // parent folder.
            return name.Trim().Trim('.').Trim().Length > 0;
        }

        #endregion methods
    }
}
