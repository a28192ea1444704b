/*
 * Builds the list of themes a user can pick from and switches the active one. Init fetches the
 * user's themes over HTTP and adds a "default" House entry in front, with accents taken from the
 * profile's house resource dictionary. It then marks the stored theme as selected, publishes the
 * list and ends loading. SelectTheme works on the same themeList that Init fills, so Init must
 * finish first. It asks the server to switch and, on "success", saves the choice and refreshes the
 * app theme.
 */
using VelleVan.Dev.Models;
using VelleVan.Themes;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace VelleVan
{
    public class ThemesPageViewModel : LoadingPageViewModel
    {
        public ObservableCollection<Theme> themes { 
            get => _themes; 
            set => SetProperty(ref _themes, value); 
        }
        private ObservableCollection<Theme> _themes = new ObservableCollection<Theme>();

        private List<Theme> themeList = new List<Theme>();

        /// <summary>
        /// Stays set for the whole switch, so a second call during the awaits returns at once; it
        /// is cleared on the early exit and at the end.
        /// </summary>
        private bool selectionInProgress;

        public async void Init()
        {
            themeList = await HttpManager.GetUserThemes();
            ResourceDictionary libraryThemeResourceDictionary = null;
            // A House value other than these four names adds no default entry.
            switch (MainProgram.Profile.House)
            {
                case "Fire": libraryThemeResourceDictionary = new FireTheme(); break;
                case "Water": libraryThemeResourceDictionary = new WaterTheme(); break;
                case "Wood": libraryThemeResourceDictionary = new WoodTheme(); break;
                case "Metal": libraryThemeResourceDictionary = new MetalTheme(); break;
            }
            if(libraryThemeResourceDictionary != null)
            {
                themeList.Insert(0, new Theme()
                {
                    id = "default",
                    Name = "House",
                    PrimaryAccent = ((Color)libraryThemeResourceDictionary["PrimaryAccent"]).ToHex(), 
                    SecondaryAccent = ((Color)libraryThemeResourceDictionary["SecondaryAccent"]).ToHex() 
                });
            }
            // If the stored id matches no entry, nothing is marked selected, and SelectTheme will
            // then never find a previous entry to clear.
            string theme_id = await Filewrite.loadDataByKey("Theme", "default");
            foreach(Theme theme in themeList)
            {
                if(theme.id == theme_id)
                {
                    // Any value above zero marks the active theme; SelectTheme looks for it to
                    // find the entry to deselect.
                    theme.selected = 6;
                } else
                {
                    theme.selected = 0;
                }
            }
            themes = new ObservableCollection<Theme>(themeList);
            completeLoading();
        }

        public async void SelectTheme(string theme_id)
        {
            if (selectionInProgress)
                return;
            selectionInProgress = true;
            int prevIndex = -1;
            int curIndex = -1;
            // With [default(selected), A, B] and SelectTheme("B"), curIndex is 2 and prevIndex is
            // 0. Picking the already-selected theme leaves prevIndex at -1, so nothing happens.
            for (int i = 0; i < themeList.Count; i++)
            {
                if (themeList[i].id == theme_id)
                    curIndex = i;
                else if (themeList[i].selected > 0)
                    prevIndex = i;
            }
            if (prevIndex == -1 || curIndex == -1)
            {
                selectionInProgress = false;
                return;
            }
            themeList[curIndex].loading = true;
            // Any status other than "success" is shown to the user as the alert text.
            string status = await HttpManager.SendThemeChange(theme_id);
            themeList[curIndex].loading = false;
            if(status == "success")
            {
                // The default theme's colours come from the house dictionary, so only the flag and
                // id are saved for it; other themes also store their hex accents.
                if (themeList[curIndex].id == "default")
                {
                    await Filewrite.saveDataByKeyTask("OnlineSkin", "false");
                    await Filewrite.saveDataByKeyTask("Theme", themeList[curIndex].id);
                }
                else
                {
                    await Filewrite.saveDataByKeyTask("OnlineSkin", "true");
                    await Filewrite.saveDataByKeyTask("PrimaryAccent", themeList[curIndex].PrimaryAccent);
                    await Filewrite.saveDataByKeyTask("SecondaryAccent", themeList[curIndex].SecondaryAccent);
                    await Filewrite.saveDataByKeyTask("Theme", themeList[curIndex].id);
                }
                // The flags move only after the server and storage calls finish, so a failed
                // switch leaves the old selection marked.
                themeList[curIndex].selected = 6;
                themeList[prevIndex].selected = 0;
                MainProgram.RefreshTheme();
                MainProgram.mainPage.Notification("Theme Switched");
            }
            else
            {
                MainProgram.mainPage.SystemAlert("Theme Switch Failed", status);
            }
            selectionInProgress = false;
        }
    }
}
