using Plugin.Calendars.Abstractions;
using Plugin.Calendars.Helpers;
using VelleVan.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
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
        /// Black is shown until the constructor sets the house color.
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
            // Copies the given list into a new collection, so later changes to the caller's list
            // do not reach the page; a null list throws here.
            attendance = new ObservableCollection<ECAAttendance>(attendances);
            // Color is converted to a hex string so the page can bind to it as text.
            primaryHouseColor = MainProgram.housePrimaryColor().ToHex();
        }

    }
}
