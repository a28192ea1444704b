using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelleVan
{
    public partial class AccountPage : ContentPage
    {
        public AccountPage()
        {
            InitializeComponent();
            // The view model gets this page so it can call More and Settings; InitializeComponent
            // must run first so the XAML elements exist before binding.
            BindingContext = new AccountPageViewModel(this);
        }
 
        public async void More()
        {
            await Navigation.PushAsync(new MorePage());
        }

        public async void Settings()
        {
            await Navigation.PushAsync(new SettingsPage());
        }

        /// <summary>
        /// Banner, Themes and Christmas are XAML event handlers; their push is not awaited, so a
        /// failed navigation is not observed here.
        /// </summary>
        void Banner(object sender, EventArgs e)
        {
            Navigation.PushAsync(new BannerCustomizationPage());
        }

        void Themes(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ThemesPage());
        }

        void Christmas(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ChristmasGiftsReceivePage());
        }
    }
}
