/*
 * Loads leave records from the CMS into a bindable collection and exposes the house colour as a
 * hex string. The constructor starts the load, and the inherited loading state switches to Empty
 * once the records are assigned.
 */
using System;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Services;
using VelleVan.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

using P42.Utils;


namespace VelleVan
{
    public class LeavePageViewModel : LoadingPageViewModel
    {
        public LeavePageViewModel()
        {
            primaryHouseColor = MainProgram.housePrimaryColor().ToHex();
            RefreshData();
        }

        /// <summary>
        /// The constructor does not await this call, so the view model exists in the Loading state
        /// before any records arrive. The collection is replaced whole rather than refilled.
        /// </summary>
        public async void RefreshData()
        {
            var newLeave = await CMS.GetLeave(3);
            leave = new ObservableCollection<Leave>(newLeave);
            completeLoading();
        }

        private ObservableCollection<Leave> _leave = new ObservableCollection<Leave>();
        public ObservableCollection<Leave> leave { get { return _leave; } set { SetProperty(ref _leave, value); } }

        /// <summary>
        /// Black holds only until the constructor replaces it with the converted house colour.
        /// </summary>
        private string _primaryHouseColor = "#000000";
        public string primaryHouseColor { get { return _primaryHouseColor; } set { SetProperty(ref _primaryHouseColor, value); } }
    }
}
