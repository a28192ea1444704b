using VelleVan.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace VelleVan
{
    /// <summary>
    /// The tablet timetable: the whole week at once, one column of sessions per day.
    /// </summary>
    public class TimetablePageDesktopViewModel : TimetablePageBaseViewModel
    {
        ObservableCollection<TimetableDesktopDay> _days = new ObservableCollection<TimetableDesktopDay>();
        public ObservableCollection<TimetableDesktopDay> days
        {
            get { return _days; }
            set { SetProperty(ref _days, value); }
        }

        ObservableCollection<List<Session>> _timetable = new ObservableCollection<List<Session>>();
        public ObservableCollection<List<Session>> timetable
        {
            get { return _timetable; }
            set { SetProperty(ref _timetable, value); }
        }

        public TimetablePageDesktopViewModel()
        {
            MainProgram.TimetableRefresh += () => Device.BeginInvokeOnMainThread(UpdateWeek);
            UpdateWeek();
        }

        /// <summary>
        /// Monday to Friday of this week (of next week at weekends), each with its sessions.
        /// </summary>
        void UpdateWeek()
        {
            DateTime monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
            if (DateTime.Today.DayOfWeek == DayOfWeek.Saturday || DateTime.Today.DayOfWeek == DayOfWeek.Sunday)
            {
                monday = monday.AddDays(7);
            }
            days = new ObservableCollection<TimetableDesktopDay>(Enumerable.Range(0, 5).Select(i => new TimetableDesktopDay
            {
                day = monday.AddDays(i).DayOfWeek.ToString(),
                date = monday.AddDays(i).ToString("MMM d")
            }));
            timetable = new ObservableCollection<List<Session>>(Enumerable.Range(0, 5)
                .Where(i => MainProgram.ProcessedTimetableDay.ContainsKey(i))
                .Select(i => MainProgram.ProcessedTimetableDay[i].allSession.ToList()));
        }

        /// <summary>
        /// Every day is shown already, so choosing one only records it.
        /// </summary>
        public override void SelectDay(int _dayIndex)
        {
            dayIndex = _dayIndex;
        }
    }
}
