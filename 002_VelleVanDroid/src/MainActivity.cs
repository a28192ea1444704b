using Android.App;
using Android.Content.PM;
using Android.OS;

namespace VelleVan.Droid
{
    /// <summary>The app's start on Android: Popup and Forms are set up, the review prompt handed over, then the App loaded.</summary>
    [Activity(Label = "VelleVan", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Rg.Plugins.Popup.Popup.Init(this);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            App.Init(new ReviewPrompt());
            LoadApplication(new App());
        }
    }
}
