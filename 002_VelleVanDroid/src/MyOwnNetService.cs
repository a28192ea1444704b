using System.Net.Http;
using Xamarin.Forms;

[assembly: Dependency(typeof(VelleVan.Droid.MyOwnNetService))]
namespace VelleVan.Droid
{
    /// <summary>The HTTP handler for the app's requests: a new one each call, as callers set its cookies and redirects.</summary>
    public class MyOwnNetService : IMyOwnNetService
    {
        public HttpClientHandler GetHttpClientHandler()
        {
            return new HttpClientHandler();
        }
    }
}
