/*
 * Carries the outcome of a file download to event handlers: an exception (named ErrorMessage), a
 * cancelled flag and the caller's user token. All three are set once in the constructor and
 * exposed read-only.
 */
using System;


namespace model.com.magic.model
{
    public class FileDownloadCompletedEventArgs : EventArgs
    {
        private readonly Exception _ErrorMessage;
        private readonly bool _Cancelled;
        private readonly object _userToken;

        public FileDownloadCompletedEventArgs(Exception ErrorMessage, bool Cancelled, object userToken)
        {
            _ErrorMessage = ErrorMessage;
            _Cancelled = Cancelled;
            _userToken = userToken;
        }

        public Exception ErrorMessage
        {
            get { return _ErrorMessage; }
        }

        public bool Cancelled
        {
            get { return _Cancelled; }
        }

        public object UserToken
        {
            get { return _userToken; }
        }
    }
}
