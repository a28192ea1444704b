using Xamarin.Forms;

[assembly: Dependency(typeof(VelleVan.Droid.BaseUrl))]
namespace VelleVan.Droid
{
    /// <summary>Local HTML resolves its images and scripts against the app's assets folder.</summary>
    public class BaseUrl : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
