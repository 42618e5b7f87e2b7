// Stand-in for the CefSharp.WinForms browser control (not served by any registry here; the real
// one hosts Chromium's native engine). A plain stand-in for a renderer: it shows no page. Load
// keeps the address and raises the address, loading-state, frame-load-start, title and
// frame-load-end events in a browser's order; Back/Forward/Stop move in its own history; script
// calls answer "not run".
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public interface IWinFormsWebBrowser : IWebBrowser
    {
    }

    public class ChromiumWebBrowser : Control, IWinFormsWebBrowser
    {
        private readonly List<string> _lstHistory = new List<string>();
        private int _iHistoryIndex = -1;
        private bool _bLoading;
        private readonly Browser _objBrowser;
        private readonly Frame _objFrame;

        public event EventHandler<AddressChangedEventArgs> AddressChanged;
        public event EventHandler<TitleChangedEventArgs> TitleChanged;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler IsBrowserInitializedChanged;

        public ChromiumWebBrowser() : this(string.Empty, null)
        {
        }

        public ChromiumWebBrowser(string address) : this(address, null)
        {
        }

        public ChromiumWebBrowser(string address, IRequestContext requestContext)
        {
            Address = address;
            _objBrowser = new Browser(requestContext ?? new RequestContext());
            _objFrame = new Frame(this);
            JavascriptObjectRepository = new JavascriptObjectRepository();
        }

        public string Address { get; private set; }
        public bool IsBrowserInitialized { get; private set; }
        public BrowserSettings BrowserSettings { get; set; }
        public JavascriptObjectRepository JavascriptObjectRepository { get; private set; }

        public IRequestHandler RequestHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IJsDialogHandler JsDialogHandler { get; set; }
        public IDisplayHandler DisplayHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }

        public bool CanGoBack
        {
            get { return _iHistoryIndex > 0; }
        }

        public bool CanGoForward
        {
            get { return _iHistoryIndex < _lstHistory.Count - 1; }
        }

        public IBrowser GetBrowser()
        {
            return _objBrowser;
        }

        public IFrame GetMainFrame()
        {
            return _objFrame;
        }

        /// <summary>
        /// Before the browser is initialized (its window created) the address is only kept, and
        /// is loaded then.
        /// </summary>
        public void Load(string url)
        {
            if (IsBrowserInitialized)
            {
                LoadRequest(new Request { Url = url, Method = "GET" });
            }
            else
            {
                Address = url;
            }
        }

        public void Back()
        {
            if (CanGoBack)
            {
                GoToHistoryEntry(_iHistoryIndex - 1);
            }
        }

        public void Forward()
        {
            if (CanGoForward)
            {
                GoToHistoryEntry(_iHistoryIndex + 1);
            }
        }

        /// <summary>
        /// Stops a load in progress: the rest of its events are not raised, and loading ends.
        /// </summary>
        public void Stop()
        {
            if (_bLoading)
            {
                _bLoading = false;
                LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(false));
            }
        }

        internal void LoadRequest(IRequest request)
        {
            if (!BeforeBrowse(request))
            {
                return;
            }
            _lstHistory.RemoveRange(_iHistoryIndex + 1, _lstHistory.Count - _iHistoryIndex - 1);
            _lstHistory.Add(request.Url);
            _iHistoryIndex = _lstHistory.Count - 1;
            RaiseLoadEvents(request.Url);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!IsBrowserInitialized)
            {
                IsBrowserInitialized = true;
                IsBrowserInitializedChanged?.Invoke(this, EventArgs.Empty);
                if (_iHistoryIndex < 0 && !string.IsNullOrEmpty(Address))
                {
                    Load(Address);
                }
            }
        }

        private void GoToHistoryEntry(int iIndex)
        {
            if (!BeforeBrowse(new Request { Url = _lstHistory[iIndex], Method = "GET" }))
            {
                return;
            }
            _iHistoryIndex = iIndex;
            RaiseLoadEvents(_lstHistory[iIndex]);
        }

        /// <summary>
        /// Asks the request handler; returns false when it cancels the navigation.
        /// </summary>
        private bool BeforeBrowse(IRequest request)
        {
            return RequestHandler == null || !RequestHandler.OnBeforeBrowse(this, _objBrowser, _objFrame, request, false, false);
        }

        /// <summary>
        /// The page has no content, so its title is its address.
        /// </summary>
        private void RaiseLoadEvents(string url)
        {
            Address = url;
            _bLoading = true;
            AddressChangedEventArgs objAddressArgs = new AddressChangedEventArgs(url);
            DisplayHandler?.OnAddressChanged(this, objAddressArgs);
            AddressChanged?.Invoke(this, objAddressArgs);
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(true));
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(url));
            if (!_bLoading)
            {
                return;
            }
            TitleChangedEventArgs objTitleArgs = new TitleChangedEventArgs(url);
            DisplayHandler?.OnTitleChanged(this, objTitleArgs);
            TitleChanged?.Invoke(this, objTitleArgs);
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs());
            Stop();
        }
    }
}
