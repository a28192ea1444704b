using System.Diagnostics.Contracts;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPageDesktop : ContentPage
    {
    }
}
