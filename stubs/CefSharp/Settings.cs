// Stand-in for the CefSharp browser engine (not served by any registry here): browser settings,
// states, script results and the repository of objects bound to page script. A plain stand-in
// for a renderer: objects are kept but no page script reaches them.
using System.Collections.Generic;

namespace CefSharp
{
    public enum CefState
    {
        Default,
        Enabled,
        Disabled
    }

    public enum CefTerminationStatus
    {
        ProcessWasKilled
    }

    public class BrowserSettings
    {
        public BrowserSettings()
        {
        }

        public BrowserSettings(bool autoDispose)
        {
        }

        public CefState Javascript { get; set; }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    public class BindingOptions
    {
        public static BindingOptions DefaultBinder
        {
            get { return new BindingOptions(); }
        }
    }

    public class JavascriptBindingSettings
    {
        public bool LegacyBindingEnabled { get; set; }
    }

    public class JavascriptObjectRepository
    {
        private readonly Dictionary<string, object> _objObjects = new Dictionary<string, object>();

        public JavascriptObjectRepository()
        {
            Settings = new JavascriptBindingSettings();
        }

        public JavascriptBindingSettings Settings { get; private set; }

        public void Register(string name, object objectToBind, bool isAsync, BindingOptions options)
        {
            _objObjects[name] = objectToBind;
        }
    }
}
