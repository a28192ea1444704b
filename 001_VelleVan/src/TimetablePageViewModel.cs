using System;
using Xamarin.Forms;

namespace VelleVan
{
    /// <summary>
    /// The phone timetable: one day's sessions at a time, filled from the cache and after each
    /// refresh.
    /// </summary>
    public class TimetablePageViewModel : TimetablePageBaseViewModel
    {
        public TimetablePageViewModel(TimetablePage page) : base(page)
        {
            // Opens on today, weekends on Monday, the day whose chip the page lights first.
            int today = (int)DateTime.Now.DayOfWeek;
            if (today == 0 || today == 6)
            {
                today = 1;
            }
            dayIndex = today - 1;
            // The timetable can arrive on a pool thread (the cache load), so the list is
            // rebuilt on the main thread.
            MainProgram.TimetableRefresh += () => Device.BeginInvokeOnMainThread(() => UpdateTimetable(dayIndex));
        }
    }
}
