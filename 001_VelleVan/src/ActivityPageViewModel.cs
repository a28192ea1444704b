/*
 * Loads recent activities for a page and exposes them, along with the house's primary color as a
 * hex string, as bindable properties. The constructor sets the color and then starts Refresh
 * without waiting for it. Refresh fetches from CMS, replaces the collection and ends the loading
 * state.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using VelleVan.Models;
using System.Timers;
using System.Net.Http;
using Newtonsoft.Json;

namespace VelleVan
{
    public class ActivityPageViewModel : LoadingPageViewModel
    {
        private ObservableCollection<Activity> _activities = new ObservableCollection<Activity>();
        private string _primaryHouseColor = "#000000";

        public ActivityPageViewModel()
        {
            primaryHouseColor = MainProgram.housePrimaryColor().ToHex();
            Refresh();
        }

        /// <summary>
        /// This is async void so the constructor can start it, which means the view model exists
        /// with an empty collection until the fetch returns.
        /// </summary>
        async void Refresh()
        {
            var fetchedActivities = await CMS.GetActivity(3);

            activities = new ObservableCollection<Activity>(fetchedActivities);
            // GetActivity catches its own errors and gives an empty list, so loading always completes.
            completeLoading();
        }

        public ObservableCollection<Activity> activities
        {
            get { return _activities; }
            set { SetProperty(ref _activities, value); }
        }

        public string primaryHouseColor
        {
            get { return _primaryHouseColor; }
            set { SetProperty(ref _primaryHouseColor, value); }
        }
    }
}
