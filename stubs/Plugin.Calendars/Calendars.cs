// Stand-in for Plugin.Calendars (the device calendar): one calendar whose events are kept in a
// file under the app data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Calendars.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Calendars.Abstractions
{
    public class Calendar
    {
        public string Name { get; set; }
        public string ExternalID { get; set; }
    }

    public class CalendarEventReminder
    {
        public TimeSpan TimeBefore { get; set; } = TimeSpan.FromMinutes(15);
    }

    public class CalendarEvent
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public IList<CalendarEventReminder> Reminders { get; set; }
        public string ExternalID { get; set; }
    }
}

namespace Plugin.Calendars
{
    /// <summary>
    /// Events are kept in calendar.json, not in the device's calendar store as Plugin.Calendars
    /// does, and there is one fixed calendar; no method here reads its calendar argument.
    /// </summary>
    public class DeviceCalendar
    {
        static readonly Calendar calendar = new Calendar { Name = "Calendar", ExternalID = "local" };

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "calendar.json");

        List<CalendarEvent> Load() => File.Exists(FilePath) ? JsonConvert.DeserializeObject<List<CalendarEvent>>(File.ReadAllText(FilePath)) : new List<CalendarEvent>();

        void Save(List<CalendarEvent> events) => File.WriteAllText(FilePath, JsonConvert.SerializeObject(events, Formatting.Indented));

        public Task<IList<Calendar>> GetCalendarsAsync() => Task.FromResult<IList<Calendar>>(new List<Calendar> { calendar });

        public Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end)
        {
            return Task.FromResult<IList<CalendarEvent>>(Load().Where(e => e.End >= start && e.Start <= end).ToList());
        }

        public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            var events = Load();
            if (calendarEvent.ExternalID == null)
            {
                calendarEvent.ExternalID = Guid.NewGuid().ToString();
            }
            events.RemoveAll(e => e.ExternalID == calendarEvent.ExternalID);
            events.Add(calendarEvent);
            Save(events);
            return Task.CompletedTask;
        }

        public Task<bool> DeleteEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            var events = Load();
            bool removed = events.RemoveAll(e => e.ExternalID == calendarEvent.ExternalID) > 0;
            Save(events);
            return Task.FromResult(removed);
        }
    }

    public static class CrossCalendars
    {
        public static DeviceCalendar Current { get; } = new DeviceCalendar();
    }
}
