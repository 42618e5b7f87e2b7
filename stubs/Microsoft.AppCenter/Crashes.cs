// Stand-in for Microsoft.AppCenter.Crashes (the App Center crash-report service; no App Center app
// is configured here): a handled error passed to TrackError is not sent anywhere.
using System;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
        }
    }
}
