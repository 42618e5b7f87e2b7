/*
 * Opens a PDF product with the shell's default handler instead of inside the app, and it records
 * an attempt when it opens. Open never announces Component.PDF. Only when a component of another
 * type is shown does the hide handler report the whole seconds spent with Verbs.Read and delete
 * the file at Source. It also holds helpers that look for Adobe Reader in the registry and offer
 * its download page.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using evranex.com.utils;
using evranex.com.magic.vm;
using evranex.com.magic.enums;
using Microsoft.Win32;
using evranex.com.magic.events;
using System.IO;

namespace evranex.com.magic.vm.externalComponents
{
    public class PDFManager : ExternalComponent
    {
        #region Data

        private static PDFManager _objInstance = null;

        private DateTime _objStartDateTime;

        #endregion

        #region CTOR

        private PDFManager() : base(Component.PDF)
        {
            //don't allow external call. if the global instance is already created, throw exception
            if (_objInstance != null)
            {
                throw new InvalidOperationException("PDFManager can be instantiated only once");
            }
            // PType is fixed here, so every analytics statement from this component is tagged as
            // PDF.
            PType = ProductType.PDF;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the global single PDFManager instance.
        /// </summary>
        public static PDFManager Instance
        {
            get
            {
                //create an instance only if required.
                if (_objInstance == null)
                {
                    _objInstance = new PDFManager();
                }
                return _objInstance;
            }
        }

        /// <summary>
        /// Set on the worker thread, then read by the shell launch and by the deletion when the
        /// component is hidden.
        /// </summary>
        public string Source { get; private set; }

        #endregion

        #region Other Methods

        /// <summary>
        /// Opens the product with the given ID.
        /// </summary>
        public bool Open(String strProductID, string strProductTitle, string strKey)
        {
            // ID and Title are set before the worker starts, because SetAttempted and SetTimeSpent
            // read them later.
            ID = strProductID;
            Title = strProductTitle;

            StringBuilder sbProductPath = new StringBuilder();
            sbProductPath.Append(magic.config.Config.ProductLocalFilePath);
            sbProductPath.Append(strProductID);
            // This path uses a backslash separator, where the audio path uses "/"; the result is
            // ProductLocalFilePath, ID, backslash, ID, then the PDF extension.
            sbProductPath.Append("\\");
            sbProductPath.Append(strProductID);
            sbProductPath.Append(CommonUtil.ConcatenateString(MagicStrings.FULLSTOP, MagicConstants.PDF_EXTENSION));


            PopupViewModel.Instance.DisplayMessagePopup = true;
            PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText(MagicStrings.PLEASE_WAIT_MSG);

            PopupViewModel.Instance.ShowAnimation = true;

            // The worker only pauses and sets Source; the analytics, the launch and the visibility
            // changes all run on the UI thread through Invoke.
            Thread thread = new Thread(delegate()
            {
                Thread.Sleep(500);
                Source = sbProductPath.ToString();

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    // The start time is taken after the half-second pause, so the pause is not
                    // counted as reading time.
                    _objStartDateTime = DateTime.Now;
                    SetAttempted(FunctionOrderMapping.Product.ToLower());

                    CommonUtil.StartWithShell(Source);
                    // Visible marks the PDF as open, so showing another component reports its
                    // time and deletes the unencrypted copy.
                    Visible = true;
                    PopupViewModel.Instance.DisplayMessagePopup = false;
                }));
            });

            thread.Start();
            // This returns true at once, before the thread has run, so a failed launch is not
            // reflected in the result.
            return true;
        }

        public void AskForReaderDownload()
        {
            Action objOKAction = new Action(() =>
            {
                CommonUtil.StartWithShell("http://get.adobe.com/reader/");
            });

            CommonUtil.ShowMessage(
                CommonUtil.GetActualText("SOFTWARE_REQUIRED").Replace(
                    "{@missing_software}", MagicStrings.ADOBE_READER), MessageBoxButton.YesNo, objOKAction, null, null);
        }

        public bool IsAdobeReaderInstalled()
        {
            // Adobe Reader counts as installed when this App Paths key exists under
            // HKEY_LOCAL_MACHINE; the key is closed right after the check.
            const string strKeyName = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\AcroRd32.exe";

            RegistryKey objRegKey = Registry.LocalMachine.OpenSubKey(strKeyName);
            if (objRegKey != null)
            {
                objRegKey.Close();
                return true;

            }
            return false;
        }

        #endregion

        #region Base Class Overrides

        internal override void OnShowComponentEvent(object sender, ShowComponentEventArgs e)
        {
            if (e.Type != Type && Visible)
            {
                // The elapsed time is floored to whole seconds, so 95.8 seconds is reported as
                // "95".
                TimeSpan objTimespan = DateTime.Now.Subtract(_objStartDateTime);
                SetTimeSpent(Math.Floor(objTimespan.TotalSeconds).ToString(), Analytics.Verbs.Read, FunctionOrderMapping.Product.ToLower());
                Visible = false;
                //deleting unencrypted path; a viewer still holding the file keeps it, and the
                //component being shown still opens
                try
                {
                    File.Delete(Source);
                }
                catch (Exception ex)
                {
                    // Logs the message and the stack trace to Config.LogFile, passing
                    // Config.WriteLog along.
                    HandleException.ExceptionLogging(magic.config.Config.LogFile, "PDFManager :: OnShowComponentEvent() " + ex.Message, ex.StackTrace, magic.config.Config.WriteLog);
                }
            }
        }

        #endregion
    }
}
