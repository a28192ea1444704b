using System.Net.Http;

namespace VelleVan
{
    /// <summary>
    /// Supplied by the platform head: a new handler on each call, since CMS.Login sets its
    /// cookies and redirect options before first use.
    /// </summary>
    public interface IMyOwnNetService
    {
        HttpClientHandler GetHttpClientHandler();
    }
}
