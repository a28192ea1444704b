namespace VelleVan
{
    /// <summary>
    /// Supplied by the platform head through App.Init: asks the user to review the app.
    /// </summary>
    public interface IReviewPrompt
    {
        void RequestReview();
    }
}
