/*
 * Opens a product's local files through one shared manager. Open lists every file in the product's
 * folder under the configured local path and picks a product type from each file's extension. It
 * then records an attempt, has SecurityVM produce a decrypted copy of the file and launches that
 * copy with the shell. SendTinCan records the same attempt without opening anything. Both methods
 * set ID and Title before calling SetAttempted.
 */
using System;
using System.IO;
using System.Diagnostics;

using evranex.com.magic.vm.externalComponents;
using evranex.com.magic.events;
using evranex.com.magic.enums;
using evranex.com.magic.config;
using evranex.com.utils;

namespace evranex.com.magic.vm
{
    public class DocumentManager : ExternalComponent
    {
        #region static variables

        /// <summary>
        /// Shared instance, created on first use by Instance.
        /// </summary>
        private static DocumentManager _objInstance;
        #endregion

        #region constructor
        private DocumentManager() : base(Component.DOCUMENT)
        {
            // Instance constructs only while this is null, so the guard trips only if a second
            // object is built some other way.
            if (_objInstance != null)
            {
                throw new InvalidOperationException("PDFManager can be instantiated only once");
            }
        }
        #endregion

        #region properties

        public static DocumentManager Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new DocumentManager();
                }
                return _objInstance;
            }
        }
        #endregion
        #region methods

        public void Open(string strProductID, string strProductTitle, string strKey)
        {
            ID = strProductID;
            Title = strProductTitle;
            // Listing runs outside the try block, so a missing product folder throws to the caller
            // instead of being shown as a message.
            string[] allFiles = Directory.GetFiles(Config.ProductLocalFilePath + strProductID);
            string strFileExtension = string.Empty;
            try
            {
                foreach (string strFile in allFiles)
                {
                    // Extension without its dot, compared case-sensitively: "deck.pptx" gives
                    // "pptx" and PPT, while "deck.PPTX" or any unlisted extension falls to PDF.
                    strFileExtension = Path.GetExtension(strFile).Replace(".", "");
                    switch (strFileExtension)
                    {
                        case "xls":
                        case "xlsx":
                            PType = ProductType.EXCEL;
                            break;
                        case "ppt":
                        case "pptx":
                            PType = ProductType.PPT;
                            break;
                        default:
                            PType = ProductType.PDF;
                            break;
                    }
                    SetAttempted("product");
                    // PType is overwritten for each file, so SetAttempted sees the type of the
                    // file being opened, and the last file's type remains afterwards.
                    CommonUtil.StartWithShell(SecurityVM.Instance.CreateDecryptedFile(strFile, strKey));
                }
            }
            catch(System.Exception objException)
            {
                // A failure while decrypting or launching one file ends the loop, so later files
                // in the folder are not opened.
                CommonUtil.ShowMessage(objException.Message);
            }
        }

        public void SendTinCan(string strProductID, string strProductTitle)
        {
            ID = strProductID;
            Title = strProductTitle;
            SetAttempted("product");
        }

        internal override void OnShowComponentEvent(object sender, ShowComponentEventArgs e)
        {
        }
        #endregion
    }
}
