/*
 * Loads the compiled XAML and binds the page to a new AttendancePageViewModel, one made per page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendancePage : ContentPage
    {
        public AttendancePage()
        {
            InitializeComponent();
            BindingContext = new AttendancePageViewModel();
        }
    }
}
