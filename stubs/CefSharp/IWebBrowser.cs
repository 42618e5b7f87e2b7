// Stand-in for the CefSharp browser engine (not served by any registry here): the browser, frame,
// host, request-context and request interfaces the reader calls. A plain stand-in for a renderer;
// the control that implements them is ChromiumWebBrowser in the CefSharp.WinForms stand-in.
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace CefSharp
{
    public interface IWebBrowser
    {
        string Address { get; }
        bool CanGoBack { get; }
        bool CanGoForward { get; }
        JavascriptObjectRepository JavascriptObjectRepository { get; }

        IRequestHandler RequestHandler { get; set; }
        IDownloadHandler DownloadHandler { get; set; }
        IContextMenuHandler MenuHandler { get; set; }
        ILifeSpanHandler LifeSpanHandler { get; set; }
        IJsDialogHandler JsDialogHandler { get; set; }
        IDisplayHandler DisplayHandler { get; set; }
        IKeyboardHandler KeyboardHandler { get; set; }

        void Load(string url);
        void Back();
        void Forward();
        void Stop();
        IBrowser GetBrowser();
        IFrame GetMainFrame();
    }

    public interface IBrowser
    {
        IBrowserHost GetHost();
    }

    public interface IBrowserHost
    {
        IRequestContext RequestContext { get; }
    }

    public interface IRequestContext
    {
        bool SetPreference(string name, object value, out string error);
    }

    public interface IFrame
    {
        IRequest CreateRequest(bool initializePostData);
        void LoadRequest(IRequest request);
        void ExecuteJavaScriptAsync(string code);
        Task<JavascriptResponse> EvaluateScriptAsync(string script);
    }

    public interface IRequest
    {
        string Url { get; set; }
        string Method { get; set; }
        NameValueCollection Headers { get; set; }
        IPostData PostData { get; }
        void InitializePostData();
    }

    public interface IPostData
    {
        IPostDataElement CreatePostDataElement();
        bool AddElement(IPostDataElement element);
    }

    public interface IPostDataElement
    {
        byte[] Bytes { get; set; }
    }
}
