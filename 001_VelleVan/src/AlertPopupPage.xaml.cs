/*
 * Shows a message in a popup that closes itself: the constructor sets the title and starts Close,
 * which waits 1.4 seconds before removing this popup.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPopupPage : PopupPage
    {
        public AlertPopupPage(string message)
        {
            InitializeComponent();
            Title.Text = message;
            Close();
        }

        async void Close()
        {
            await Task.Delay(1400);

            await Navigation.RemovePopupPageAsync(this);
        }
    }
}
