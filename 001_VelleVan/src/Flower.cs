namespace VelleVan
{
    /// <summary>
    /// One entry of the backend's flower list (HttpManager.GetFlowers), read from its JSON.
    /// </summary>
    public class Flower
    {
    }
}
