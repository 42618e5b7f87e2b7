/*
 * Builds the product list kept in _objList, keyed by product ID, from two sources.
 * ProcessProductIDs splits a comma-separated ID string and hands either the whole list or one
 * chunk of Config.ProductMetadataChunkSize IDs to GetJSONfromService. AddMyUploadsToMasterList
 * converts the user's own uploads and merges them into the same list. Both paths add entries
 * through AddToList, which also fills currentProductList and OfflineContentList when library
 * optimization is on.
 */
using evranex.com.magic.config;
using evranex.com.magic.vo;
using evranex.com.utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        private void AddMyUploadsToMasterList()
        {
            try
            {
                // Nothing is merged when the resource visibility flag is off or the dictionary is
                // null or empty.
                if (ComponentVisibilityManager.Instance.MyResourceVisibility
                    && myResourcesDict != null && myResourcesDict.Count > 0)
                {
                    foreach (dynamic data in myResourcesDict)
                    {
                        // Uploads are merged even when the master list is empty. An
                        // upload is skipped when its productId is already a key in the list.
                        if (!_objList.Any(p => p.Key == data.Value.productId))
                        {
                            Product product = ConvertJsonMyResourcesToProduct(data.Value);
                            AddToList(product);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged rather than rethrown, so a bad upload entry leaves the list
                // partly merged.
                HandleException.ExceptionLogging(Config.LogFile, "AddMyUploadsToMasterList()" + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// A null product is ignored; otherwise one key/value pair is shared by _objList and
        /// currentProductList.
        /// </summary>
        private void AddToList(Product objProduct)
        {
            try
            {
                if (objProduct != null)
                {
                    KeyValuePair<string, Product> metadataContent = new KeyValuePair<string, Product>(objProduct.ID, objProduct);
                    _objList.Add(metadataContent);

                    if (Config.LibraryOptimizationEnable)
                    {
                        currentProductList.Add(metadataContent);

                        // OfflineContentList holds IDs without repeats, while the two product
                        // lists may take a duplicate key.
                        if (!OfflineContentList.Contains(metadataContent.Key))
                        {
                            OfflineContentList.Add(metadataContent.Key);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AddToList()" + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        private void ProcessProductIDs(string idsToGetProcessed, string strUserName,
                string token, int iStartIndex)
        {
            string[] ids = idsToGetProcessed.Split(',');

            // A start index of 0 marks a fresh run, so the previous results are discarded.
            if (iStartIndex == 0)
            {
                _objList.Clear();
            }

            #region [Chunk size less than or equal to]

            // With a chunk size of 10 and 8 IDs, all 8 are sent in one call, flagged true with a
            // count of 8.
            if (ids.Length <= Config.ProductMetadataChunkSize)
            {
                GetJSONfromService(idsToGetProcessed, strUserName, token, true, idsToGetProcessed, ids.Length);
            }
            #endregion

            #region [Chunk size greater than]
            else
            {
                // With 25 IDs, size 10 and start 0: 25 > 9, so IDs 0 to 9 go out flagged false,
                // with 9 passed as the last index sent.
                if (ids.Length > (iStartIndex + Config.ProductMetadataChunkSize - 1))
                {
                    string strIdValues = string.Empty;
                    System.Text.StringBuilder idValues = new System.Text.StringBuilder();
                    for (int j = iStartIndex; j <= (iStartIndex + Config.ProductMetadataChunkSize - 1); j++)
                    {
                        idValues.Append(ids[j] + ",");
                    }
                    strIdValues = idValues.ToString();
                    // Drops the trailing comma left by the loop.
                    strIdValues = strIdValues.Substring(0, strIdValues.Length - 1);
                    GetJSONfromService(strIdValues, strUserName, token, false, idsToGetProcessed,
                            iStartIndex + Config.ProductMetadataChunkSize - 1);
                }
                else if (ids.Length <= (iStartIndex + Config.ProductMetadataChunkSize - 1))
                {
                    string strIdValues = string.Empty;
                    System.Text.StringBuilder idValues = new System.Text.StringBuilder();
                    // With 25 IDs, size 10 and start 20: 25 ≤ 29, so the remaining IDs 20 to 24 go
                    // out flagged true with the full count 25.
                    for (int j = iStartIndex; j < ids.Length; j++)
                    {
                        idValues.Append(ids[j] + ",");
                    }
                    strIdValues = idValues.ToString();
                    strIdValues = strIdValues.Substring(0, strIdValues.Length - 1);
                    GetJSONfromService(strIdValues, strUserName, token, true, idsToGetProcessed, ids.Length);
                }
            }
            #endregion
        }

    }
}
