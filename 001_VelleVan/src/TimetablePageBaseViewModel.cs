/*
 * A view model for a weekday timetable page. It builds a fixed Mon–Fri list of dates. SelectDay
 * records the chosen day, copies that day's sessions from MainProgram.ProcessedTimetableDay into a
 * new collection, and then asks the page, on the main thread, to update its day selection. A
 * theme-refresh event rebuilds the sessions collection.
 */
using VelleVan.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Nav = Xamarin.Forms.NavigationPage;

namespace VelleVan
{
    public class TimetablePageBaseViewModel : BasePageViewModel
    {
        public TimetablePage page;
        ObservableCollection<Session> _sessions = new ObservableCollection<Session>();
        public ObservableCollection<Session> sessions
        {
            get { return _sessions; }
            set { SetProperty(ref _sessions, value); }
        }

        ObservableCollection<TimetableDate> _Dates = new ObservableCollection<TimetableDate>();
        public ObservableCollection<TimetableDate> Dates
        {
            get { return _Dates; }
            set { SetProperty(ref _Dates, value); }
        }

        public int dayIndex;

        public TimetablePageBaseViewModel()
        {
        }

        public TimetablePageBaseViewModel(TimetablePage _page)
        {
            page = _page;

            Initialize();
            // Only this constructor fills Dates and subscribes to ThemeRefresh; the parameterless
            // one does neither.
            MainProgram.ThemeRefresh += ThemeRefresh;
        }

        public virtual async void Initialize()
        {
            // Each index equals the date's position in Dates, from 0 for Mon to 4 for Fri.
            Dates.Add(new TimetableDate { displayName = "Mon", index = 0 });
            Dates.Add(new TimetableDate { displayName = "Tue", index = 1 });
            Dates.Add(new TimetableDate { displayName = "Wed", index = 2 });
            Dates.Add(new TimetableDate { displayName = "Thu", index = 3 });
            Dates.Add(new TimetableDate { displayName = "Fri", index = 4 });
        }

        public virtual async void UpdateTimetable(int index)
        {
            // With three processed days, index 3 or 4 returns here and leaves the previous
            // sessions in place.
            if (MainProgram.ProcessedTimetableDay.Count <= index)
                return;

            sessions = new ObservableCollection<Session>(MainProgram.ProcessedTimetableDay[index].allSession.ToList());
        }

        public void ThemeRefresh()
        {
            // The copy gives SetProperty a new instance rather than the same reference.
            sessions = new ObservableCollection<Session>(sessions);
        }

        public virtual void SelectDay(int _dayIndex)
        {
            dayIndex = _dayIndex;
            // When null, only dayIndex is stored and neither the sessions nor the page change.
            if (MainProgram.ProcessedTimetableDay != null)
            {
                UpdateTimetable(_dayIndex);
                Device.InvokeOnMainThreadAsync(() =>
                {
                    page.SelectDayUI(_dayIndex);
                });
            }
        }
    }
}
