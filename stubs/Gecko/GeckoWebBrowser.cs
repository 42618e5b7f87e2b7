// Stand-in for the GeckoFx browser control (not served by any registry here; the real one hosts
// the native Gecko engine). A plain stand-in for a renderer: it shows no page and runs no script.
// Navigate keeps the address, gives the browser a new empty document and raises the progress,
// load and document-completed events in a browser's order; an address that is not a URI raises
// the navigation error instead.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Gecko.Events;

namespace Gecko
{
    public interface nsIWebBrowserFocus
    {
        void Activate();
    }

    public class GeckoWebBrowser : Control, nsIWebBrowserFocus
    {
        private readonly Dictionary<string, Action<string>> _objMessageEventListeners = new Dictionary<string, Action<string>>();

        public event EventHandler<GeckoProgressEventArgs> ProgressChanged;
        public event EventHandler<GeckoNavigationErrorEventArgs> NavigationError;
        public event EventHandler<DomEventArgs> Load;
        public event EventHandler DocumentCompleted;
        // No page is shown, so nothing is clicked in it and no page opens a window.
#pragma warning disable CS0067
        public event EventHandler<DomEventArgs> DomClick;
        public event EventHandler<GeckoCreateWindowEventArgs> CreateWindow;
#pragma warning restore CS0067

        public GeckoWebBrowser()
        {
            Document = new GeckoDocument("uninitialized");
        }

        public GeckoDocument Document { get; private set; }
        public Uri Url { get; private set; }
        public bool NoDefaultContextMenu { get; set; }
        public bool UseHttpActivityObserver { get; set; }

        public GeckoDocument DomDocument
        {
            get { return Document; }
        }

        public nsIWebBrowserFocus WebBrowserFocus
        {
            get { return this; }
        }

        void nsIWebBrowserFocus.Activate()
        {
            Focus();
        }

        public void Navigate(string url)
        {
            Uri objUri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out objUri))
            {
                NavigationError?.Invoke(this, new GeckoNavigationErrorEventArgs(url));
                return;
            }
            Url = objUri;
            Document = new GeckoDocument("complete");
            ProgressChanged?.Invoke(this, new GeckoProgressEventArgs());
            Load?.Invoke(this, new DomEventArgs());
            DocumentCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps the listener for page messages of this type; no page script sends any here.
        /// </summary>
        public void AddMessageEventListener(string eventName, Action<string> action)
        {
            _objMessageEventListeners[eventName] = action;
        }
    }

    public class DomEventArgs : EventArgs
    {
    }

    public class GeckoProgressEventArgs : EventArgs
    {
    }

    public class GeckoCreateWindowEventArgs : EventArgs
    {
        public GeckoCreateWindowEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; private set; }
        public bool Cancel { get; set; }
    }
}

namespace Gecko.Events
{
    public class GeckoNavigationErrorEventArgs : EventArgs
    {
        public GeckoNavigationErrorEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; private set; }
    }
}
