/*
 * Code-behind for a Xamarin.Forms page that binds a fresh view model and pushes a gift-sending
 * page when its event handler fires.
 */
using System;
using Xamarin.Forms;

namespace VelleVan
{
    public partial class ChristmasGiftsReceivePage : ContentPage
    {
        public ChristmasGiftsReceivePage()
        {
            InitializeComponent();
            BindingContext = new ChristmasGiftsReceivePageViewModel();
        }

        /// <summary>
        /// Uses async void because the event-handler signature requires it.
        /// </summary>
        private async void SendGift(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SendChristmasGiftPage());
        }
    }
}
