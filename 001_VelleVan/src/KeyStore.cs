/*
 * Holds static key strings and a developer-mode flag that request signing reads.
 */
namespace VelleVan
{
    public static class KeyStore
    {
        public static string key = "BASE64_KEY_PLACEHOLDER";
        public static string developerKey = "DEVELOPER_KEY_PLACEHOLDER";
        public static bool developerMode = true;
    }
}
