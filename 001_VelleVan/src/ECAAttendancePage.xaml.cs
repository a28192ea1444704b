/*
 * Builds the page's compiled XAML layout, then binds it to a view model that is handed this page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lottie.Forms;
using Rg.Plugins.Popup.Extensions;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ECAAttendancePage : ContentPage
    {
        public ECAAttendancePage ()
        {
            InitializeComponent ();

            BindingContext = new ECAAttendancePageViewModel(this);
        }
    }
}
