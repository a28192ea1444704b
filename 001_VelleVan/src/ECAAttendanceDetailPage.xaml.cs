/*
 * Shows a list of attendance records on a page. The page constructor builds a view model and sets
 * it as the binding context. The view model copies the given list into an observable collection
 * and keeps the house's primary colour as a hex string for the page to bind to.
 */
using VelleVan.Models;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Calendars.Abstractions;
using System.Collections.ObjectModel;
using Xamarin.Essentials;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ECAAttendanceDetailPage : ContentPage
    {
        public ECAAttendanceDetailPage(List<ECAAttendance> attendances)
        {
            InitializeComponent();

            // The view model is built after InitializeComponent, so the XAML elements exist before
            // their bindings resolve.
            this.BindingContext = new ECAAttendanceDetailPageViewModel(attendances);
        }
    }

    public class ECAAttendanceDetailPageViewModel : BasePageViewModel
    {
        private ObservableCollection<ECAAttendance> _attendance = new ObservableCollection<ECAAttendance>();
        public ObservableCollection<ECAAttendance> attendance
        {
            get { return _attendance; }
            set
            {
                SetProperty(ref _attendance, value, "attendance");
            }
        }

        /// <summary>
        /// The black default stays in place only until the constructor replaces it.
        /// </summary>
        private string _primaryHouseColor = "#000000";
        public string primaryHouseColor
        {
            get { return _primaryHouseColor; }
            set
            {
                SetProperty(ref _primaryHouseColor, value, "primaryHouseColor");
            }
        }



        public ECAAttendanceDetailPageViewModel(List<ECAAttendance> attendances)
        {
            // Copies the items into a new collection, so later changes to the caller's list do not
            // reach the page. A null list throws here.
            attendance = new ObservableCollection<ECAAttendance>(attendances);
            primaryHouseColor = MainProgram.housePrimaryColor().ToHex();
        }

    }
}
