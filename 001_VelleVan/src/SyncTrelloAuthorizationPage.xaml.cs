/*
 * Shows Trello's authorization page in a web view and watches each navigation it makes. When a
 * navigation targets the return URL with a fragment, the text after a fixed offset is taken as the
 * token and handed to the shared view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncTrelloAuthorizationPage : ContentPage
    {
        SyncTrelloPageViewModel vm;
        public SyncTrelloAuthorizationPage(SyncTrelloPageViewModel viewmodel)
        {
            InitializeComponent();
            webview.Source = "https://trello.com/1/authorize?expiration=never&scope=read,write&response_type=fragment&name=TALRIMEX%20Today&key=YOUR_TRELLO_API_KEY&callback_method=fragment&return_url=https://go.example/e";
            webview.Navigating += OnNavigation;
            vm = viewmodel;
        }

        void OnNavigation(object sender, WebNavigatingEventArgs e)
        {
            // Contains matches the return-URL prefix anywhere in the URL, not only at its start.
            if (e.Url.Contains("https://go.example/e#"))
            {
                // Removes exactly the first 27 characters, whatever the URL holds.
                string token = e.Url.Remove(0, 27);
                vm.Authorize(token);
            }
        }
    }
}
