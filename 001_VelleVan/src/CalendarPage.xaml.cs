/*
 * Loads the page's XAML-defined layout, then binds it to a freshly created CalendarPageViewModel.
 */
using Xamarin.Forms;

namespace VelleVan
{
    public partial class CalendarPage : ContentPage
    {
        public CalendarPage()
        {
            InitializeComponent();
            // Each page instance gets its own view model.
            BindingContext = new CalendarPageViewModel();
        }

        async void OnUpcomingAppointmentsButtonClicked(object sender, System.EventArgs e)
        {
        }
    }
}
