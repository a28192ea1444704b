using System;
using System.Collections.ObjectModel;
using VelleVan.Models;
using Todoist.Net.Models;

namespace VelleVan
{
    /// <summary>
    /// View model for the attendance page. The constructor starts a fetch that runs without being
    /// awaited, and the bound properties update after construction has already returned.
    /// </summary>
    public class AttendancePageViewModel : LoadingPageViewModel 
    {
        private ObservableCollection<AttendanceRecord> _attendance = new ObservableCollection<AttendanceRecord>();

        private string _primaryHouseColor = "#000000";

        

        public AttendancePageViewModel()
        {
            primaryHouseColor = MainProgram.housePrimaryColor().ToHex();

            RefreshData();
        }

        /// <summary>
        /// When the records arrive, the list is replaced and loading is marked complete.
        /// </summary>
        public async void RefreshData()
        {
            var data = await CMS.GetAttendance();
            // Wrapping the data in a new collection swaps out the whole list, so the binding sees
            // one property change rather than per-item changes.
            attendance = new ObservableCollection<AttendanceRecord>(data);
            primaryHouseColor = MainProgram.housePrimaryColor().ToHex();

            completeLoading();
        }

        public ObservableCollection<AttendanceRecord> attendance
        {
            get => _attendance;
            set => SetProperty(ref _attendance, value);
        }

        public string primaryHouseColor 
        { 
            get => _primaryHouseColor; 
            set => SetProperty(ref _primaryHouseColor, value); 
        }
    }
}
