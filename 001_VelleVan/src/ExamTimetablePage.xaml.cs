/*
 * Shows an exam timetable through a view model bound as the page's binding context, and on iOS
 * copies the exams into a calendar the user picks. When the page is removed from its parent, it
 * unsubscribes the view model's RefreshData from MainProgram.GeneralRefresh. Syncing fetches the
 * existing events in the chosen calendar once. It then deletes any event that has the same name as
 * an exam before adding that exam again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VelleVan.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using CalendarEvent = Plugin.Calendars.Abstractions.CalendarEvent;
using Microsoft.AppCenter.Analytics;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamTimetablePage : ContentPage
    {
        private ExamTimetableViewModel viewModel;

        public ExamTimetablePage()
        {
            InitializeComponent();
            
            viewModel = new ExamTimetableViewModel();
            // CalendarSync reads the exams list from this same view model instance.
            BindingContext = viewModel;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Popped off the stack, the page is gone: its view model stops reloading on refresh.
            if (Parent == null) MainProgram.GeneralRefresh -= viewModel.RefreshData;
        }

        private async void CalendarSync(object sender, EventArgs e) 
        {
            if (Device.RuntimePlatform != Device.iOS)
            {
                MainProgram.mainPage.Notification("Not Supported on Android");
                return;
            }

            var calendars = await CrossCalendars.Current.GetCalendarsAsync();

            // If no calendar name equals the returned choice, such as after Cancel,
            // selectedCalendar stays null and the method returns; with duplicate names the first
            // match wins.
            var selectedCalendarName = await DisplayActionSheet("Select calendar to sync", "Cancel", null, calendars.Select(x => x.Name).ToArray());
            Calendar selectedCalendar = null;

            foreach (var calendar in calendars)
            {
                if (calendar.Name == selectedCalendarName)
                {
                    selectedCalendar = calendar;
                    break;
                }
            }

            if (selectedCalendar == null) return;

            // Sorting by start time makes Last() the latest exam, which bounds the event search
            // below.
            var exams = viewModel.exams.OrderBy(x => x.parsedDatetime);

            if (exams.Count() <= 0) return;

            // The window runs from now to five days after the last exam's start, so events that
            // began earlier are not fetched or deleted.
            var existingEvents = await CrossCalendars.Current.GetEventsAsync(selectedCalendar, DateTime.Now, exams.Last().parsedDatetime.AddDays(5));
            foreach (var exam in exams)
            {
                var examEvent = new CalendarEvent()
                {
                    Name = exam.Subject + " " + exam.Code,
                    Description = exam.Room+" "+exam.SeatNo,
                    Start = exam.parsedDatetime,
                    End = exam.parsedEndDatetime,
                    Reminders = new List<CalendarEventReminder>() { new CalendarEventReminder() }
                };

                // Names are subject plus code, so a repeated sync replaces earlier copies instead
                // of adding duplicates.
                var sameNameEvents = existingEvents.Where(x => x.Name == examEvent.Name);

                foreach (var oldEvent in sameNameEvents)
                {
                    await CrossCalendars.Current.DeleteEventAsync(selectedCalendar, oldEvent);
                }
                await CrossCalendars.Current.AddOrUpdateEventAsync(selectedCalendar, examEvent);
            }
            MainProgram.mainPage.Notification("Calendar Updated");
        }
    }
}
