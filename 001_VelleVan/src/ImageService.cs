/*
 * Fetches images and text over its own HttpClient, without the token header, and keeps them in
 * Preferences. Images are stored as base64 strings under the given name and read back as an
 * ImageSource.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelleVan
{
    public static class ImageService
    {
        static readonly HttpClient _client = new HttpClient();

        public static Task<byte[]> DownloadImage(string imageUrl)
        {
            return _client.GetByteArrayAsync(imageUrl);
        }

        public static Task<string> DownloadText(string fileUrl)
        {
            return _client.GetStringAsync(fileUrl);
        }

        public static void SaveTextToDisk(string fileName, string text)
        {
            Preferences.Set(fileName, text);
        }

        public static string GetTextFromDisk(string fileName)
        {
            return Preferences.Get(fileName, string.Empty);
        }

        public static void SaveToDisk(string imageFileName, byte[] imageBytes)
        {
            Preferences.Set(imageFileName, System.Convert.ToBase64String(imageBytes));
        }

        public static ImageSource GetFromDisk(string imageFileName)
        {
            string imageAsBase64String = Preferences.Get(imageFileName, string.Empty);
            // The stream is rebuilt from the stored string each time the factory runs. A missing
            // key yields an empty byte stream rather than an exception.
            return ImageSource.FromStream(() => new System.IO.MemoryStream(System.Convert.FromBase64String(imageAsBase64String)));
        }
    }
}
