using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.Internals;

namespace VelleVan
{
    public partial class CustomListPage : ContentPage
    {
    }
}
