using System;

namespace model.com.magic.model
{
    /// <summary>
    /// Progress of a DownloadFileAsyncExtended download. The byte counts include the part of the
    /// file that was already on disk when a download resumed; TotalBytesToReceive is -1 while the
    /// server has not told the length.
    /// </summary>
    public class FileDownloadProgressChangedEventArgs : EventArgs
    {
        public FileDownloadProgressChangedEventArgs(long lBytesReceived, long lTotalBytesToReceive, object userToken)
        {
            BytesReceived = lBytesReceived;
            TotalBytesToReceive = lTotalBytesToReceive;
            UserToken = userToken;
        }

        public long BytesReceived { get; private set; }
        public long TotalBytesToReceive { get; private set; }
        public object UserToken { get; private set; }

        public int ProgressPercentage
        {
            get { return TotalBytesToReceive > 0 ? (int)(BytesReceived * 100 / TotalBytesToReceive) : 0; }
        }
    }
}
