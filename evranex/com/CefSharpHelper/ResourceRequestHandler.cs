using System.Collections.Specialized;
using CefSharp;

namespace evranex.com.CefSharpHelper
{
    /// <summary>
    /// Turns the next navigation into a form POST of PostDataBytes (the internal browser sets them
    /// when a page is opened with post data), once.
    /// </summary>
    public class ResourceRequestHandler : IResourceRequestHandler
    {
        public static byte[] PostDataBytes { get; set; }

        public CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            if (PostDataBytes != null)
            {
                request.Method = "POST";
                request.InitializePostData();
                IPostDataElement objElement = request.PostData.CreatePostDataElement();
                objElement.Bytes = PostDataBytes;
                request.PostData.AddElement(objElement);
                request.Headers = new NameValueCollection { { "Content-Type", "application/x-www-form-urlencoded" } };
                PostDataBytes = null;
            }
            return CefReturnValue.Continue;
        }
    }
}
