using Xamarin.Forms;

namespace VelleVan
{
    public static class UserAgentHelper
    {
        /// <summary>
        /// The User-Agent sent to the portal; plain gives the shortest form, which is always a
        /// valid header value.
        /// </summary>
        public static string GetUserAgent(bool plain = false)
        {
            if (plain)
            {
                return "VelleVan/" + MainProgram.appVersion;
            }
            return "Mozilla/5.0 (Linux; " + Device.RuntimePlatform + "; " + Device.Idiom + ") VelleVan/" + MainProgram.appVersion;
        }
    }
}
