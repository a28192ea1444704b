/*
 * Settings page that mirrors two Preferences switches and opens the MyInfo and Sync pages. Each
 * toggle writes its new value straight back under the same key it was read from, so the stored
 * setting always follows the switch.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            // This must come first, because ScoreRing and Surprises exist only after
            // InitializeComponent creates them.
            InitializeComponent();
            // Both settings default to on, as the code that reads them does.
            ScoreRing.IsToggled = Preferences.Get("EnableScoreRing", true);
            Surprises.IsToggled = Preferences.Get("EnableSurprises", true);
        }

        void ScoreRingToggled(object sender, ToggledEventArgs e)
        {
            Preferences.Set("EnableScoreRing", e.Value);
        }

        void SurprisesToggled(object sender, ToggledEventArgs e)
        {
            Preferences.Set("EnableSurprises", e.Value);
        }

        void MyInfo(object sender, EventArgs e)
        {
            Navigation.PushAsync(new MyInfoPage());
        }

        void Sync(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SyncPage());
        }
    }
}
