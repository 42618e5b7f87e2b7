/*
 * Builds the product resource list from dynamic audio-recording records, copying each record's
 * trimmed fields into a ProductResource and giving it a local path under ProductSessionDataPath.
 * Records whose product, user or file-name part is not a single path segment are skipped. Whether
 * or not records arrive, it then calls GetProductResourcesSubmitToTeacherInfo.
 */
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using static evranex.com.magic.config.Config;

namespace evranex.com.magic.vm
{
    public partial class ExploreProductResourcesManager
    {
        #region Explore Product Resource Binding List
        private void CreateProductResourceList(dynamic dynObj)
        {
            // On an empty or null count the existing list is not cleared, so earlier entries
            // remain.
            if (dynObj.Count == 0 || dynObj.Count == null)
            {
                ServiceManager.Instance.GetProductResourcesSubmitToTeacherInfo(_objExploreProductViewModel.ID, LoginVM.Instance.Token, LoginVM.Instance.UserName);
                return;
            }

            _objProductResourcesList.Clear();

            foreach (dynamic item in dynObj)
            {
                ProductResource objResource = new ProductResource()
                {
                    FileDownloadPath = item.audioPath.ToString().Trim(),
                    FileCheckSum = item.checksum.ToString().Trim(),
                    ObjectID = item.object_id.ToString().Trim(),
                    PageTitle = item.page_title.ToString().Trim(),
                    ProductID = item.product_id.ToString().Trim(),
                    UserID = item.userName.ToString().Trim()
                };

                string strFileName = Path.GetFileName(item.audioPath.ToString());
                // Anything after the first ".wav" is cut, so "a.wav?x=1" becomes "a.wav"; without
                // this, the '?' would make the name fail the check below.
                int iWavIndex = strFileName.IndexOf(".wav");
                if (iWavIndex >= 0)
                {
                    strFileName = strFileName.Substring(0, iWavIndex + 4);
                }
                // The folders use the untrimmed product_id and userName, unlike the trimmed
                // resource fields.
                string strProductFolder = item.product_id.ToString();
                string strUserFolder = item.userName.ToString();
                if (!IsSinglePathSegment(strProductFolder) || !IsSinglePathSegment(strUserFolder) || !IsSinglePathSegment(strFileName))
                {
                    continue;
                }
                objResource.FileLocalPath = ProductSessionDataPath + strProductFolder + @"\UserData\" + strUserFolder + @"\AudioRecordings\" + strFileName;

                // The key is the untrimmed audioPath.
                _objProductResourcesList.Add(new KeyValuePair<string, ProductResource>(item.audioPath.ToString(), objResource));
            }

            ServiceManager.Instance.GetProductResourcesSubmitToTeacherInfo(_objExploreProductViewModel.ID, LoginVM.Instance.Token, LoginVM.Instance.UserName);

        }

        /// <summary>
        /// Rejects empty names, "." and "..", and anything with an invalid file-name character such
        /// as a separator, so each part stays inside its folder.
        /// </summary>
        private static bool IsSinglePathSegment(string name)
        {
            return !string.IsNullOrEmpty(name) && name != "." && name != ".."
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
        #endregion
    }
}
