namespace VelleVan
{
    /// <summary>
    /// Supplied by the platform head: the base address that local HTML (the banner) resolves
    /// its assets against.
    /// </summary>
    public interface IBaseUrl
    {
        string Get();
    }
}
