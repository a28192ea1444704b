/*
 * Builds a Xamarin.Forms page from its compiled XAML layout, then binds the page to a view model
 * that is handed this page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsPage : ContentPage
    {
        public ReportsPage()
        {
            InitializeComponent();
            BindingContext = new ReportsPageViewModel(this);
        }
    }
}
