/*
 * Shows a privacy web page in a WebView, loading cookies before setting the source. After each
 * navigation it runs scripts that strip the page's header and footer elements.
 */
using Microsoft.AppCenter.Analytics;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPage : ContentPage
    {
        public PrivacyPage()
        {
            InitializeComponent();
            Initialize();
        }

        public async void Initialize()
        {
            PrivacyWebView.Cookies = await Filewrite.LoadHTTPClient();
            PrivacyWebView.Source = "https://portal.example/privacy";
            // The handler fires on every finished navigation, including links followed inside the
            // view, so each page loses its header and footer.
            PrivacyWebView.Navigated += OnWebViewNavigated;
        }

        private async void OnWebViewNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Both scripts run at once and use `$`, so they assume the loaded page defines it.
            await Task.WhenAll(
               PrivacyWebView.EvaluateJavaScriptAsync("$(\"header\").remove()"),
               PrivacyWebView.EvaluateJavaScriptAsync("$(\"footer\").remove()")
           );
        }
    }
}
