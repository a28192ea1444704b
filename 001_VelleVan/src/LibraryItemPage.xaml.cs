using Xamarin.Forms;
using Xamarin.Forms.Internals;

using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;

namespace VelleVan
{
    public partial class LibraryItemPage : ContentPage
    {
    }
}
