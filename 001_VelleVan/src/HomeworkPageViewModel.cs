/*
 * Keeps the homework list that the page binds to. It seeds the list from MainProgram.Homeworks,
 * reloads it whenever MainProgram.HomeworkRefresh fires, and appends later pages when the list
 * view reaches its end. Tapping an item sends a completion request through CMS. On success the
 * item is removed. On failure the item is reset and an alert is shown. processingQuene and isbusy
 * stop the same item, or the same page load, from running twice at once.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using VelleVan.Models;
using Plugin.Calendars.Abstractions;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;

namespace VelleVan
{
    public class HomeworkPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// The property and _homeworks refer to the same collection, so changes made through either
        /// name reach the bound view.
        /// </summary>
        public ObservableCollection<Homework> homeworks { get => _homeworks; set => SetProperty(ref _homeworks, value); }
        /// <summary>
        /// Holds the IDs whose completion request is still running. ClickHomework checks it so that
        /// repeated taps on one item send only one request.
        /// </summary>
        public List<string> processingQuene = new List<string>();
        ObservableCollection<Homework> _homeworks = new ObservableCollection<Homework>();
        /// <summary>
        /// Paging state. totalPages comes from CMS.GetHomeworkTotal, and loadedPage counts the
        /// pages already appended, starting at 1 for the seeded list.
        /// </summary>
        int totalPages = 1;
        int loadedPage = 1;
        bool isbusy = false;

        public HomeworkPageViewModel()
        {
            // Subscribe before the first load so that later refresh events rebuild the list too.
            MainProgram.HomeworkRefresh += RefreshData;
            RefreshData();
        }

        /// <summary>
        /// Removes only the first item with a matching ID. Nothing happens if no item matches.
        /// </summary>
        public void RemoveHomework(string homeworkID)
        {
            for(int i = 0; i < homeworks.Count; i++)
            {
                if(homeworks[i].homeworkID == homeworkID)
                {
                    _homeworks.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// async void, so callers can't await it. The ID stays in processingQuene from the check
        /// until the last line, and a second tap in that window does nothing.
        /// </summary>
        public async void ClickHomework(string homeworkID)
        {
            if (processingQuene.Contains(homeworkID))
                return;

            bool process = false;
            processingQuene.Add(homeworkID);
            for (int i = 0; i < homeworks.Count; i++)
            {
                if (homeworks[i].homeworkID == homeworkID)
                {
                    // Writing the same item back through the indexer raises a Replace change on
                    // the ObservableCollection. This makes the view redraw with the refreshing
                    // state.
                    _homeworks[i].isRefreshing = true;
                    homeworks[i] = _homeworks[i];
                    process = await ProcessHM(homeworks[i]);
                    break;
                }
            }
            _homeworks = homeworks;
            if(process)
            {
                RemoveHomework(homeworkID);

                MainProgram.mainPage.Celebration();
            } else
            {
                for (int i = 0; i < homeworks.Count; i++)
                {
                    if (homeworks[i].homeworkID == homeworkID)
                    {
                        // Clears the checked and refreshing flags and writes the item back so the
                        // view shows it as not done again.
                        _homeworks[i].isChecked = false;
                        _homeworks[i].isRefreshing = false;
                        homeworks[i] = _homeworks[i];

                        await Application.Current.MainPage.DisplayAlert("Failed", "Could not set homework for " + homeworks[i].teacher + " to complete, please relaunch app to try again.", "Ok");
                        break;
                    }
                }
            }
            processingQuene.Remove(homeworkID);
        }

        public async Task<bool> ProcessHM(Homework homework)
        {
            return await CMS.CompleteHomework(homework.homeworkID);
        }

        /// <summary>
        /// Returns at once if MainProgram.Homeworks is not loaded. Otherwise it swaps in a new
        /// collection built from the first page, resets paging to page 1, and keeps the old
        /// totalPages when the server reports zero or less.
        /// </summary>
        public async void RefreshData()
        {
            if (MainProgram.Homeworks == null)
                return;
            homeworks = new ObservableCollection<Homework>(MainProgram.Homeworks.homeworks);
            int pageTotal = await CMS.GetHomeworkTotal();
            loadedPage = 1;
            if (pageTotal > 0)
                totalPages = pageTotal;
        }

        public async void OnThresholdReach(object sender, EventArgs e)
        {
            await LoadMoreHomework();
        }

        /// <summary>
        /// isbusy drops calls that arrive while a page is loading. For example, with loadedPage 1
        /// and totalPages 3, this fetches page 2 and sets loadedPage to 2. Once loadedPage reaches
        /// totalPages, calls do nothing.
        /// </summary>
        public async Task LoadMoreHomework()
        {
            if (isbusy)
                return;
            isbusy = true;
            if (loadedPage < totalPages)
            {
                List<Homework> nextPageHomeworks = (await CMS.GetHomeworkByPage(loadedPage + 1)).homeworks;
                // The counter goes up before the items are appended, so a threshold event raised
                // while appending asks for the next page and not this one again.
                loadedPage++;
                for (int i = 0; i < nextPageHomeworks.Count; i++)
                    homeworks.Add(nextPageHomeworks[i]);
            }
            isbusy = false;
        }
    }
}
