/*
 * Bundles an HttpWebRequest with its local file path, a resume flag and a caller token, so the
 * four can be passed as one object. Each value is fixed in the constructor and only read
 * afterwards.
 */
using System.Net;

namespace model.com.magic.model
{
    public class HttpWebRequestState
    {
        private readonly string _LocalFilePath;
        private readonly HttpWebRequest _Request;
        private readonly bool _ResumeDownload;
        /// <summary>
        /// Typed as object and never inspected here; whatever the caller supplies is handed back
        /// unchanged through UserToken.
        /// </summary>
        private readonly object _userToken;

        public HttpWebRequestState(string LocalFilePath, HttpWebRequest Request, bool ResumeDownload, object userToken)
        {
            _LocalFilePath = LocalFilePath;
            _Request = Request;
            _ResumeDownload = ResumeDownload;
            _userToken = userToken;
        }

        public string LocalFilePath
        {
            get { return _LocalFilePath; }
        }

        public HttpWebRequest Request
        {
            get { return _Request; }
        }

        public bool ResumeDownload
        {
            get { return _ResumeDownload; }
        }

        public object UserToken
        {
            get { return _userToken; }
        }
    }
}
