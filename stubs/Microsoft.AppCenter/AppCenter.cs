// Stand-in for Microsoft.AppCenter (Analytics, Crashes), a crash-report service that is not served
// here: only the members that EvraRix calls. TrackError writes the error to standard error.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception) => Console.Error.WriteLine($"[crashes] {exception.Message}");
    }
}
