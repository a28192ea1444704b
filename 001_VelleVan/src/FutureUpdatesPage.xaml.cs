using System.Diagnostics.Contracts;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Internals;

namespace VelleVan
{
    public partial class FutureUpdatesPage : ContentPage
    {
    }
}
