using System;
using System.Xml;
using CefSharp;
using CefSharp.WinForms;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using Newtonsoft.Json.Linq;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Sends a course's xAPI statements to the LRS through the hidden TinCan page
    /// (Config.CourseTinCanPath) that CourseTocView loads into chromiumWebBrowser. The page
    /// defines setConfig({endpoint, username, password}) and sendStatement(statement); the
    /// statements are built here: verb ids under Config.TincanVerbDomain, activity ids (the course
    /// entry's artifact, the course as parent) under Config.TincanObjectDomain.
    /// </summary>
    public static class CourseTinCanManager
    {
        /// <summary>
        /// Set by CourseTocView once the page has loaded; until then statements are dropped.
        /// </summary>
        public static ChromiumWebBrowser chromiumWebBrowser;

        public static void SetConfig()
        {
            JObject objConfig = new JObject
            {
                { "endpoint", Config.LrsEndPoint },
                { "username", Config.LrsUsername },
                { "password", Config.LrsPwd }
            };
            RunScript("setConfig", objConfig);
        }

        public static void InitializeAttemptKea(string strArtifactId, string strCourseId, ProductType objType)
        {
            RunScript("sendStatement", CreateStatement(strArtifactId, "initialized", strCourseId, objType, null));
        }

        /// <summary>
        /// dTimeSpent is in seconds; a page number, when given, goes with the statement's context.
        /// </summary>
        public static void TerminateAttemptKea(string strArtifactId, string strVerb, string strCourseId, ProductType objType, double dTimeSpent, string strPageNo = "")
        {
            JObject objStatement = CreateStatement(strArtifactId, strVerb, strCourseId, objType, CreateResult(dTimeSpent));
            if (!string.IsNullOrEmpty(strPageNo))
            {
                objStatement["context"]["extensions"] = new JObject { { Config.TincanObjectDomain + "pageNo", strPageNo } };
            }
            RunScript("sendStatement", objStatement);
        }

        /// <summary>
        /// "watched" or "listened": how far the media was played (dCurrentTime) of its length
        /// (dDuration), both in seconds.
        /// </summary>
        public static void ListenedOrWatchedStatementAttemptKea(string strArtifactId, string strVerb, string strCourseId, double dCurrentTime, double dDuration)
        {
            JObject objResult = CreateResult(dCurrentTime);
            objResult["extensions"] = new JObject
            {
                { Config.TincanObjectDomain + "currentTime", dCurrentTime },
                { Config.TincanObjectDomain + "duration", dDuration }
            };
            ProductType objType = strVerb == "listened" ? ProductType.AUDIO : ProductType.VIDEO;
            RunScript("sendStatement", CreateStatement(strArtifactId, strVerb, strCourseId, objType, objResult));
        }

        private static JObject CreateStatement(string strArtifactId, string strVerb, string strCourseId, ProductType objType, JObject objResult)
        {
            JObject objStatement = new JObject
            {
                { "actor", new JObject
                    {
                        { "objectType", "Agent" },
                        { "name", LoginVM.Instance.UserName },
                        { "account", new JObject { { "homePage", Config.ServerURL }, { "name", LoginVM.Instance.UserName } } }
                    }
                },
                { "verb", new JObject
                    {
                        { "id", Config.TincanVerbDomain + strVerb },
                        { "display", new JObject { { "en-US", strVerb } } }
                    }
                },
                { "object", new JObject
                    {
                        { "objectType", "Activity" },
                        { "id", Config.TincanObjectDomain + strArtifactId },
                        { "definition", new JObject { { "type", Config.TincanObjectDomain + objType.ToString().ToLower() } } }
                    }
                },
                { "context", new JObject
                    {
                        { "contextActivities", new JObject { { "parent", new JArray(new JObject { { "id", Config.TincanObjectDomain + strCourseId } }) } } }
                    }
                },
                { "timestamp", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) }
            };
            if (objResult != null)
            {
                objStatement["result"] = objResult;
            }
            return objStatement;
        }

        /// <summary>
        /// The time as an xAPI (ISO 8601) duration, e.g. 75 seconds as "PT1M15S".
        /// </summary>
        private static JObject CreateResult(double dSeconds)
        {
            return new JObject { { "duration", XmlConvert.ToString(TimeSpan.FromSeconds(Math.Max(dSeconds, 0))) } };
        }

        private static void RunScript(string strFunction, JObject objArgument)
        {
            if (chromiumWebBrowser != null)
            {
                chromiumWebBrowser.ExecuteScriptAsync(strFunction + "(" + objArgument.ToString(Newtonsoft.Json.Formatting.None) + ");");
            }
        }
    }
}
