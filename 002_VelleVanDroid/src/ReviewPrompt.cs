using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(VelleVan.Droid.ReviewPrompt))]
namespace VelleVan.Droid
{
    /// <summary>Asks for a review by opening the app's store page.</summary>
    public class ReviewPrompt : IReviewPrompt
    {
        public void RequestReview()
        {
            Browser.OpenAsync("https://campus-app.example", BrowserLaunchMode.External);
        }
    }
}
