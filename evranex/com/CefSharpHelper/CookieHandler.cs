using System;
using CefSharp;

namespace evranex.com.CefSharpHelper
{
    /// <summary>
    /// Deletes the cookies the reader sets for content it opens (the CloudFront keys and
    /// pdftronParams_*), so they don't outlive a post or a logout.
    /// </summary>
    public class CookieHandler : ICookieVisitor
    {
        public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
        {
            deleteCookie = cookie.Name.StartsWith("CloudFront-", StringComparison.OrdinalIgnoreCase) || cookie.Name.StartsWith("pdftronParams_");
            return true;
        }

        public void Dispose()
        {
        }
    }
}
