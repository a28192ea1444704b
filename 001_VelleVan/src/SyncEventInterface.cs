namespace VelleVan
{
    /// <summary>
    /// The iOS head's reminders service, looked up by Synchronizer.Init on iOS only.
    /// </summary>
    public interface SyncEventInterface
    {
    }
}
