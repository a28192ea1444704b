/*
 * Fetches the achievement strands from the CMS and shows them together with the house's primary
 * colour as a hex string; the constructor sets the colour first, then starts the asynchronous
 * load.
 */
using VelleVan.Models;
using System.Collections.ObjectModel;

namespace VelleVan
{
    public class GlobalCitizenshipViewModel : LoadingPageViewModel
    {
        ObservableCollection<AchivementStrand> _achievements = new ObservableCollection<AchivementStrand> { };
        string _primaryHouseColor = "#000000";
        public GlobalCitizenshipViewModel(){
            primaryHouseColor = MainProgram.housePrimaryColor().ToHex();
            RefreshData(); 
        }
        public async void RefreshData()
        {
            // Assigning a new collection through the setter lets SetProperty notify bound views,
            // and completeLoading runs only after the fetch finishes.
            achievements = new ObservableCollection<AchivementStrand>(await CMS.GetGlobalCitizenship(3));
            completeLoading();
        }

        public ObservableCollection<AchivementStrand> achievements { get => _achievements; set { SetProperty(ref _achievements, value); } }
        public string primaryHouseColor { get => _primaryHouseColor; set { SetProperty(ref _primaryHouseColor, value); } }
    }
}
