// Stand-in for the CefSharp browser engine (not served by any registry here): the browser, host,
// request context, main frame and requests behind the ChromiumWebBrowser stand-in. A plain
// stand-in for a renderer: preferences are kept, a request loads its address (its post data is
// not sent), and script is not run.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace CefSharp.WinForms
{
    internal class Browser : IBrowser, IBrowserHost
    {
        public Browser(IRequestContext requestContext)
        {
            RequestContext = requestContext;
        }

        public IRequestContext RequestContext { get; private set; }

        public IBrowserHost GetHost()
        {
            return this;
        }
    }

    internal class RequestContext : IRequestContext
    {
        private readonly Dictionary<string, object> _objPreferences = new Dictionary<string, object>();

        public bool SetPreference(string name, object value, out string error)
        {
            _objPreferences[name] = value;
            error = null;
            return true;
        }
    }

    internal class Frame : IFrame
    {
        private readonly ChromiumWebBrowser _objBrowser;

        public Frame(ChromiumWebBrowser browser)
        {
            _objBrowser = browser;
        }

        public IRequest CreateRequest(bool initializePostData)
        {
            Request objRequest = new Request();
            if (initializePostData)
            {
                objRequest.InitializePostData();
            }
            return objRequest;
        }

        public void LoadRequest(IRequest request)
        {
            _objBrowser.LoadRequest(request);
        }

        /// <summary>
        /// Does nothing in this stub, unlike CefSharp, which runs the script in the frame.
        /// </summary>
        public void ExecuteJavaScriptAsync(string code)
        {
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script)
        {
            // Never runs the script here; CefSharp evaluates it in the frame and returns its
            // result.
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "not run" });
        }
    }

    internal class Request : IRequest
    {
        public string Url { get; set; }
        public string Method { get; set; }
        public NameValueCollection Headers { get; set; }
        public IPostData PostData { get; private set; }

        public void InitializePostData()
        {
            PostData = new PostData();
        }
    }

    internal class PostData : IPostData
    {
        private readonly List<IPostDataElement> _lstElements = new List<IPostDataElement>();

        public IPostDataElement CreatePostDataElement()
        {
            return new PostDataElement();
        }

        public bool AddElement(IPostDataElement element)
        {
            _lstElements.Add(element);
            return true;
        }
    }

    internal class PostDataElement : IPostDataElement
    {
        public byte[] Bytes { get; set; }
    }
}
