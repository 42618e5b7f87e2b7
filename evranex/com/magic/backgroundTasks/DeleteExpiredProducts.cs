using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.magic.vo.backgroundTasks;
using evranex.com.utils;

namespace evranex.com.magic.backgroundTasks
{
    /// <summary>
    /// Deletes the content (the product's folder and a zip not yet extracted) and the thumbnail
    /// of every product in the Products table whose SubExpiryDate is before the server date.
    /// Dates are "MM-dd-yyyy HH:mm:ss" text; with no server date yet nothing is deleted. The
    /// products' rows stay, marked not downloaded as an archived product is; opening one still
    /// meets the expiry check.
    /// </summary>
    public class DeleteExpiredProducts : BackgroundTask<DeleteExpiredProductsTaskVO>
    {
        private static DeleteExpiredProducts _objInstance;

        private DeleteExpiredProducts()
        {
        }

        public static BackgroundTask<DeleteExpiredProductsTaskVO> Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new DeleteExpiredProducts();
                }
                return _objInstance;
            }
        }

        protected override void Execute(BackgroundWorker worker, DoWorkEventArgs e)
        {
            if (string.IsNullOrEmpty(_objData.SystemDate))
            {
                return;
            }
            DateTime objSystemDate = CommonUtil.GetFormatedDateTime(_objData.SystemDate);
            DataSet objDataSet = DatabaseManager.Instance.FetchAllProducts();
            foreach (DataRow objRow in objDataSet.Tables[DatabaseManager.PRODUCTS_TABLE].Rows)
            {
                string strID = objRow["PRODUCTID"].ToString();
                try
                {
                    string strExpiryDate = DatabaseManager.Instance.DecodeData(objRow["SubExpiryDate"].ToString());
                    if (!string.IsNullOrEmpty(strExpiryDate) && CommonUtil.GetFormatedDateTime(strExpiryDate) < objSystemDate)
                    {
                        CommonUtil.DeleteAllFilesAndSubDirectoriesAtGivenDirectoryPath(new DirectoryInfo(_objData.ProductPath + strID));
                        File.Delete(_objData.ProductPath + strID + CommonUtil.ConcatenateString(".", "zip"));
                        File.Delete(_objData.ThumbnailPath + strID + CommonUtil.ConcatenateString(".", "png"));
                        DatabaseManager.Instance.UpdateIsProductDownloaded(strID, "NO", -1, -1);
                    }
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "DeleteExpiredProducts ==> Execute() " + strID + " " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }
        }
    }
}
