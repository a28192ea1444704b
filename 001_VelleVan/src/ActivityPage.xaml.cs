/*
 * Code-behind that loads the compiled XAML, then binds the page to a fresh ActivityPageViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityPage : ContentPage
    {
        public ActivityPage()
        {
            InitializeComponent();
            BindingContext = new ActivityPageViewModel();
        }
    }
}
