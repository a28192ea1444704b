/*
 * Holds a user profile from CMS and a house colour as bindable properties. The constructor starts
 * RefreshData without awaiting it, so the colour is set before the profile arrives, and loading
 * completes only once the fetched profile replaces info.
 */
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;

namespace VelleVan
{
    public class MyInfoViewModel: LoadingPageViewModel
    {
        /// <summary>
        /// Starts as an empty profile so bindings have an object before the fetch finishes.
        /// </summary>
        private VelleVan.Models.ProfileInfo _info = new Models.ProfileInfo();
        public VelleVan.Models.ProfileInfo info
        {
            get => _info;
            set => SetProperty(ref _info, value);
        }

        private string _primaryHouseColor = "#000000";
        public string primaryHouseColor
        {
            get => _primaryHouseColor;
            set => SetProperty(ref _primaryHouseColor, value);
        }

        public MyInfoViewModel()
        {
            RefreshData();
            primaryHouseColor = MainProgram.housePrimaryColor().ToHex();
        }
        public async void RefreshData()
        {
            info = await CMS.GetUserInfo(3);
            completeLoading();
        }
    }
}
