// Stand-in for Microsoft.AppCenter (analytics and crash reports): it prints what it is given.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// It starts no service and ignores the secret, unlike App Center; it only prints the
        /// service names.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Console.Error.WriteLine("[AppCenter] start: " + string.Join(", ", services.Select(s => s.Name)));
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
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            string details = properties == null ? "" : " (" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + ")";
            Console.Error.WriteLine("[Crashes] " + exception.GetType().Name + ": " + exception.Message + details);
        }
    }
}
