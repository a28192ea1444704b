/*
 * Loads the student's ECA list into a bindable collection and opens a tapped ECA's attendance in a
 * pushed detail page. The constructor starts the async refresh, which replaces eca only when data
 * comes back and calls completeLoading either way. Taps look the ECA up by name in that same
 * collection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using VelleVan.Models;
using Xamarin.Forms;

namespace VelleVan
{
    public class ECAAttendancePageViewModel : LoadingPageViewModel
    {
        private ECAAttendancePage page;

        /// <summary>
        /// The parameter is the tapped ECA's name; its sessions open in the detail page.
        /// </summary>
        public ICommand TapCommand { get; private set; }

        public ECAAttendancePageViewModel(ECAAttendancePage _page)
        {
            page = _page;
            TapCommand = new Command<string>(OpenAttendance);
            primaryHouseColor = MainProgram.housePrimaryColor().ToHex();
            RefreshData();
        }

        public async void RefreshData()
        {
            // GetECAAttendance gives null when the page cannot be read, which shows an empty list.
            var newEca = await CMS.GetECAAttendance(3);
            if (newEca != null)
            {
                eca = new ObservableCollection<ECA>(newEca);
            }
            // This runs whether or not data arrived, so an unreadable page still ends the loading
            // state.
            completeLoading();
        }

        async void OpenAttendance(string name)
        {
            // The match is by name, so with duplicate names the first one wins. An unknown name,
            // or a tap before the list has loaded, does nothing.
            ECA tapped = eca.FirstOrDefault(x => x.name == name);
            if (tapped != null)
            {
                await page.Navigation.PushAsync(new ECAAttendanceDetailPage(tapped.attendance));
            }
        }

        private ObservableCollection<ECA> _eca = new ObservableCollection<ECA>();
        public ObservableCollection<ECA> eca { get { return _eca; } set { SetProperty(ref _eca, value); } }

        private string _primaryHouseColor = "#000000";
        public string primaryHouseColor { get { return _primaryHouseColor; } set { SetProperty(ref _primaryHouseColor, value); } }
    }
}
