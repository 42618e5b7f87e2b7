// Stand-in for the CefSharp browser engine (not served by any registry here): the global cookie
// store, which here is a list kept in memory for the run.
using System;
using System.Collections.Generic;
using CefSharp.Enums;

namespace CefSharp.Enums
{
    public enum CookieSameSite
    {
        Unspecified
    }
}

namespace CefSharp
{
    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public CookieSameSite SameSite { get; set; }
    }

    public interface ICookieVisitor : IDisposable
    {
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    public interface ICookieManager
    {
        bool SetCookie(string url, Cookie cookie);
        bool VisitAllCookies(ICookieVisitor visitor);
    }

    public static class Cef
    {
        private static readonly CookieManager _objCookieManager = new CookieManager();

        public static ICookieManager GetGlobalCookieManager()
        {
            return _objCookieManager;
        }
    }

    internal class CookieManager : ICookieManager
    {
        private readonly List<Cookie> _lstCookies = new List<Cookie>();

        /// <summary>
        /// Keeps the cookie, replacing one of the same name, domain and path. A cookie with no
        /// domain takes the host of the url.
        /// </summary>
        public bool SetCookie(string url, Cookie cookie)
        {
            if (string.IsNullOrEmpty(cookie.Domain))
            {
                cookie.Domain = new Uri(url).Host;
            }
            lock (_lstCookies)
            {
                _lstCookies.RemoveAll(c => c.Name == cookie.Name && c.Domain == cookie.Domain && c.Path == cookie.Path);
                _lstCookies.Add(cookie);
            }
            return true;
        }

        /// <summary>
        /// Shows each cookie to the visitor, deleting those it asks to delete, until it returns
        /// false.
        /// </summary>
        public bool VisitAllCookies(ICookieVisitor visitor)
        {
            List<Cookie> lstCookies;
            lock (_lstCookies)
            {
                lstCookies = new List<Cookie>(_lstCookies);
            }
            for (int i = 0; i < lstCookies.Count; i++)
            {
                bool bDelete = false;
                bool bContinue = visitor.Visit(lstCookies[i], i, lstCookies.Count, ref bDelete);
                if (bDelete)
                {
                    lock (_lstCookies)
                    {
                        _lstCookies.Remove(lstCookies[i]);
                    }
                }
                if (!bContinue)
                {
                    break;
                }
            }
            return true;
        }
    }
}
