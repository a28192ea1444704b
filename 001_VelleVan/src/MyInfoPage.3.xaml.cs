using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    public partial class MyInfoPage : ContentPage
    {
        
    }
}
