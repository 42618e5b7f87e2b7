using System;

namespace evranex.com.magic.model
{
    /// <summary>
    /// The user token of a DownloadFileAsyncExtended download: where from and to, a caller's tag
    /// (ExtraInfo), and the byte counts the progress handlers copy in.
    /// </summary>
    public class DownloadParams
    {
        public Uri Uri { get; set; }
        public string Path { get; set; }
        public string ExtraInfo { get; set; }
        public long ReceivedByte { get; set; }
        public long TotalByte { get; set; }
    }
}
