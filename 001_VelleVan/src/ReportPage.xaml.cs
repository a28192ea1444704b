/*
 * Shows a report page whose XAML bindings use a view model built from the given href, titled by
 * the caller.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportPage : ContentPage
    {
        public ReportPage(string href, string title)
        {
            InitializeComponent();
            BindingContext = new ReportPageViewModel(href);
            Title = title;
        }
    }
}
