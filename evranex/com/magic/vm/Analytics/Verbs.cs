using System;
using RusticiSoftware.TinCanAPILibrary.Model;

namespace evranex.com.magic.vm.Analytics
{
    /// <summary>
    /// The xAPI verbs of the learning-activity statements, with ids under the analytics namespace
    /// StatementGenerator uses. Each verb is one object, so callers compare verbs by reference
    /// (StatementGenerator accepts only Login and Logout for log-in statements).
    /// </summary>
    public static class Verbs
    {
        private const string VERBS_NAMESPACE = "http://www.analytics-vendor.example/mAnalytics/verbs/";

        public static readonly StatementVerb Attempted = CreateVerb("attempted");
        public static readonly StatementVerb Heard = CreateVerb("heard");
        public static readonly StatementVerb Login = CreateVerb("login");
        public static readonly StatementVerb Logout = CreateVerb("logout");
        public static readonly StatementVerb Played = CreateVerb("played");
        public static readonly StatementVerb Read = CreateVerb("read");
        public static readonly StatementVerb Watched = CreateVerb("watched");

        private static StatementVerb CreateVerb(string strName)
        {
            return new StatementVerb(new Uri(VERBS_NAMESPACE + strName), "en-US", strName);
        }
    }
}
