/*
 * Drives a page where the user links a Trello account and picks one board and one list for
 * syncing. The constructor starts Init without awaiting it, so the board names arrive later if
 * Synchronizer reports a connection. Choosing a board in the picker loads that board's lists, and
 * SetSync then saves the chosen board and list ids. Authorize handles the code from the login
 * modal and reloads the boards on success. iboards and boards hold the same boards in the same
 * order, as do ilists and lists, so a picker index selects the matching Trello object.
 */
using System.Collections.Generic;
using Todoist.Net;
using Todoist.Net.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Data;
using VelleVan.Models;
using System.Data.Common;
using System.Collections.ObjectModel;
using Plugin.Calendars.Abstractions;
using System;
using Manatee.Trello;
using System.Linq;
using System.Threading;
using Xamarin.Essentials;

namespace VelleVan
{
    /// <summary>
    /// SyncTrello viewmodel
    /// </summary>
    public class SyncTrelloPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Needed by SetSync to read the list picker's index and show the alert, and by Authorize
        /// to close the modal.
        /// </summary>
        private SyncTrelloPage page;
        private string currentBoardID;

        /// <summary>
        /// Index-aligned with boards, because boards is built from these entries by Select in the
        /// same order.
        /// </summary>
        private List<IBoard> iboards = new List<IBoard>();
        /// <summary>
        /// Index-aligned with lists, and replaced each time a board is chosen.
        /// </summary>
        private List<IList> ilists = new List<IList>();

        private bool _isConnected = false;
        public bool isConnected
        {
            get { return _isConnected; }
            set { SetProperty(ref _isConnected, value); }
        }

        private bool _isRunning = false;
        public bool isRunning
        {
            get { return _isRunning; }
            set { SetProperty(ref _isRunning, value); }
        }

        /// <summary>
        /// Authorize sets this to false while a verification runs and back to true when it returns.
        /// </summary>
        private bool _login = true;
        public bool login
        {
            get { return _login; }
            set { SetProperty(ref _login, value); }
        }

        private ObservableCollection<string> _boards = new ObservableCollection<string>();
        public ObservableCollection<string> boards
        {
            get { return _boards; }
            set { SetProperty(ref _boards, value); }
        }

        private ObservableCollection<string> _lists = new ObservableCollection<string>();
        public ObservableCollection<string> lists
        {
            get { return _lists; }
            set { SetProperty(ref _lists, value); }
        }

        /// <summary>
        /// constructure
        /// </summary>
        public SyncTrelloPageViewModel(SyncTrelloPage _page)
        {
            page = _page;
            Init();
        }

        /// <summary>
        /// Because this is async void, the constructor returns before the boards load. Assigning a
        /// new collection to boards goes through SetProperty, so bound views see the change.
        /// </summary>
        public async void Init()
        {
            isConnected = await Synchronizer.TrelloConnected();
            if (isConnected)
            {
                iboards = await Synchronizer.TrelloGetBoards();
                boards = new ObservableCollection<string>(iboards.Select(x => x.Name));
            }
        }

        /// <summary>
        /// Trusts that the picker's SelectedIndex matches iboards, which holds because boards was
        /// built from iboards in the same order.
        /// </summary>
        public async void OnPickerChangeValue(object sender, EventArgs ev)
        {
            Picker picker = sender as Picker; 
            IBoard board = iboards[picker.SelectedIndex];
            // Refreshes the board's lists from Trello before the cached collection is copied.
            await board.Lists.Refresh(false, new CancellationToken());
            currentBoardID = board.Id;
            // ilists is replaced together with currentBoardID, so SetSync always pairs a list with
            // the board it came from.
            ilists = board.Lists.ToList();
            lists = new ObservableCollection<string>(ilists.Select(x => x.Name));
        }

        public void SetSync()
        {
            // Needs a board and a list picked first: currentBoardID and ilists are only set in
            // OnPickerChangeValue, and until then the tap does nothing.
            int index = page.GetListPickerValue();
            if (index < 0 || index >= ilists.Count) return;
            var listId = ilists[index].Id;
            // Saved under fixed keys, so each call overwrites the earlier choice of board and
            // list.
            Filewrite.saveDataByKey("TrelloSyncBoard", currentBoardID);
            Filewrite.saveDataByKey("TrelloSyncList", listId);
            page.DisplayAlert("Success", "Set homework position for trello.", "Ok");
        }

        public async void Authorize(string code)
        {
            login = false;
            isRunning = true;
            // Closes the login modal before verification, so the page's busy state shows while
            // Synchronizer checks the code.
            await page.Navigation.PopModalAsync();
            // isConnected is only ever set to true here; a failed verification leaves the previous
            // value. The new token's boards are loaded as Init loads them.
            if (await Synchronizer.TrelloVerification(code))
            {
                isConnected = true;
                iboards = await Synchronizer.TrelloGetBoards();
                boards = new ObservableCollection<string>(iboards.Select(x => x.Name));
            }
            isRunning = false;
            login = true;        
        }
    }
}
