using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace model.com.magic.model
{
    /// <summary>
    /// Downloads a URL to a file on a BackgroundWorker, appending to the file already on disk when
    /// asked to resume. DownloadProgressChanged and DownloadCompleted are raised on the thread that
    /// started the download (the UI thread in the reader). A last progress event always follows
    /// the final read, so a finished download reports BytesReceived equal to TotalBytesToReceive.
    /// </summary>
    public class DownloadFileAsyncExtended
    {
        /// <summary>
        /// How often DownloadProgressChanged is raised while the file is read.
        /// </summary>
        public enum UpdateFrequency
        {
            NORMAL,                 // at most every 500 ms
            COARSE,                 // at most every second
            MS_100,                 // at most every 100 ms
            PERCENTAGE_1,           // when the whole percentage changes
            OnEveryPercentInterval, // the same as PERCENTAGE_1
            AtEveryBytesRead        // after every read
        }

        private const int BUFFER_SIZE = 8192;
        private HttpWebRequest _objRequest;
        private Stream _objInput;

        public event EventHandler<FileDownloadProgressChangedEventArgs> DownloadProgressChanged;
        public event EventHandler<FileDownloadCompletedEventArgs> DownloadCompleted;

        public UpdateFrequency ProgressUpdateFrequency { get; set; }

        /// <summary>
        /// True from CancelAsync until the next download starts.
        /// </summary>
        public bool CancelDownload { get; private set; }

        /// <summary>
        /// Starts the download. isCompressed asks the server for a gzip/deflate reply; timeOut is in
        /// milliseconds, 0 keeps the default.
        /// </summary>
        public void DowloadFileAsync(string strURL, string strFilePath, object userToken, bool bResume, bool isCompressed = false, int timeOut = 0, NetworkCredential networkCredential = null)
        {
            CancelDownload = false;
            _objRequest = (HttpWebRequest)WebRequest.Create(strURL);
            if (isCompressed)
            {
                _objRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }
            if (timeOut > 0)
            {
                _objRequest.Timeout = timeOut;
            }
            _objRequest.Credentials = networkCredential;

            HttpWebRequestState objState = new HttpWebRequestState(strFilePath, _objRequest, bResume, userToken);
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += DoWork;
            worker.ProgressChanged += (sender, e) => DownloadProgressChanged?.Invoke(this, (FileDownloadProgressChangedEventArgs)e.UserState);
            worker.RunWorkerCompleted += (sender, e) =>
            {
                worker.Dispose();
                // A cancelled download reports no error, even when the abort broke a read.
                DownloadCompleted?.Invoke(this, new FileDownloadCompletedEventArgs(CancelDownload ? null : e.Error, CancelDownload, userToken));
            };
            worker.RunWorkerAsync(objState);
        }

        public void CancelAsync()
        {
            CancelDownload = true;
            if (_objRequest != null)
            {
                _objRequest.Abort();
            }
            // Abort does not end a read that waits on a stalled reply; closing the stream does.
            if (_objInput != null)
            {
                _objInput.Close();
            }
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            HttpWebRequestState objState = (HttpWebRequestState)e.Argument;
            long lOffset = 0;
            if (objState.ResumeDownload && File.Exists(objState.LocalFilePath))
            {
                lOffset = new FileInfo(objState.LocalFilePath).Length;
                objState.Request.AddRange(lOffset);
            }

            using (HttpWebResponse objResponse = (HttpWebResponse)objState.Request.GetResponse())
            {
                // A server that ignores the range sends the whole file again.
                if (objResponse.StatusCode != HttpStatusCode.PartialContent)
                {
                    lOffset = 0;
                }
                long lTotal = objResponse.ContentLength < 0 ? -1 : lOffset + objResponse.ContentLength;
                long lReceived = lOffset;
                int iLastPercent = -1;
                Stopwatch objWatch = Stopwatch.StartNew();

                using (Stream objInput = _objInput = objResponse.GetResponseStream())
                using (FileStream objOutput = new FileStream(objState.LocalFilePath, lOffset > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                {
                    byte[] buffer = new byte[BUFFER_SIZE];
                    int iRead;
                    while (!CancelDownload && (iRead = objInput.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        objOutput.Write(buffer, 0, iRead);
                        lReceived += iRead;
                        FileDownloadProgressChangedEventArgs objArgs = new FileDownloadProgressChangedEventArgs(lReceived, lTotal, objState.UserToken);
                        if (IsTimeToReport(objArgs.ProgressPercentage, iLastPercent, objWatch))
                        {
                            iLastPercent = objArgs.ProgressPercentage;
                            objWatch.Restart();
                            worker.ReportProgress(objArgs.ProgressPercentage, objArgs);
                        }
                    }
                }

                // A length the server did not tell is what arrived, once the reply has ended.
                if (lTotal < 0 && !CancelDownload)
                {
                    lTotal = lReceived;
                }
                FileDownloadProgressChangedEventArgs objLast = new FileDownloadProgressChangedEventArgs(lReceived, lTotal, objState.UserToken);
                worker.ReportProgress(objLast.ProgressPercentage, objLast);
            }
        }

        private bool IsTimeToReport(int iPercent, int iLastPercent, Stopwatch objWatch)
        {
            switch (ProgressUpdateFrequency)
            {
                case UpdateFrequency.AtEveryBytesRead:
                    return true;
                case UpdateFrequency.PERCENTAGE_1:
                case UpdateFrequency.OnEveryPercentInterval:
                    return iPercent != iLastPercent;
                case UpdateFrequency.MS_100:
                    return objWatch.ElapsedMilliseconds >= 100;
                case UpdateFrequency.COARSE:
                    return objWatch.ElapsedMilliseconds >= 1000;
                default:
                    return objWatch.ElapsedMilliseconds >= 500;
            }
        }
    }
}
