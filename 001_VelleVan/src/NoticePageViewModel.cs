/*
 * Loads notices from the CMS into a bindable collection for a notice page and supplies a command
 * that opens a detail page for a tapped notice. The constructor sets the house colour, keeps the
 * page for navigation, assigns the tap command, then starts the fetch, which finishes after the
 * constructor returns.
 */
using System;
using Newtonsoft.Json;
using VelleVan.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using SQLite;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace VelleVan
{
    public class NoticePageViewModel : LoadingPageViewModel
    {
        NoticePage page;

        public System.Windows.Input.ICommand TapCommand { get; private set; }

        private ObservableCollection<Notice> _notice = new ObservableCollection<Notice>();
        private string _primaryHouseColor = "#000000";


        public NoticePageViewModel(NoticePage _page)
        {
            primaryHouseColor = MainProgram.housePrimaryColor().ToHex();
            page = _page;
            TapCommand = selectNotice;
            // GetData is async void, so it runs without being awaited; the view binds to the empty
            // collection first and gets a change notice once the data arrives.
            GetData();
        }

        async void GetData()
        {
            var data = await CMS.GetNotice(3);
            notice = new ObservableCollection<Notice>(data);
            // Loading is marked complete only after the collection has been replaced.
            completeLoading();
        }

        public ObservableCollection<Notice> notice
        {
            get { return _notice; }
            set { SetProperty(ref _notice, value, "notice"); }
        }

        public string primaryHouseColor
        {
            get
            {
                return _primaryHouseColor;
            }
            set
            {
                SetProperty(ref _primaryHouseColor, value, "primaryHouseColor");
            }
        }

        public Command selectNotice
        {
            get
            {
                // Each read of this property builds a new Command; TapCommand keeps the one
                // created in the constructor.
                return new Command(delegate (object val) {
                    // The tapped value's string form is passed with "Notice"; a null value would
                    // throw here.
                    page.Navigation.PushAsync(new BulletinDetailPage(val.ToString(), "Notice"),true);
                });
            }
        }
    }
}
