using VelleVan.Models;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ECAAttendanceDetailPage : ContentPage
    {
        /// <summary>
        /// Takes the session list; the page shows no cards if it is empty.
        /// </summary>
        public ECAAttendanceDetailPage(List<ECAAttendance> attendances)
        {
            InitializeComponent();

            // Set after InitializeComponent so the XAML bindings resolve against this view model.
            this.BindingContext = new ECAAttendanceDetailPageViewModel(attendances);
        }
    }
}
