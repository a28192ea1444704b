/*
 * Code-behind for a Xamarin.Forms page that creates its view model on construction and passes the
 * gift-sending event to that view model's Send method.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendChristmasGiftPage : ContentPage
    {
        public SendChristmasGiftPage()
        {
            InitializeComponent();
            BindingContext = new SendChristmasGiftPageViewModel();
        }

        /// <summary>
        /// BindingContext must still hold the view model set in the constructor, because the
        /// as-cast gives null for any other type.
        /// </summary>
        private void SendGift(object sender, System.EventArgs e)
        {
            (BindingContext as SendChristmasGiftPageViewModel).Send();
        }
    }
}
