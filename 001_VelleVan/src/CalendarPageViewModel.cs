/*
 * Backs a calendar page, where each change to Year, Month or SelectedDate reloads Events through
 * TimeChanged. Whichever value changed, the reload fetches with CMS.GetCalendar(_selectedDate, 3)
 * and stores the result in Events under the selected date.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Models;
using System.Threading.Tasks;
using VelleVan.Models;

namespace VelleVan
{
    public class CalendarPageViewModel : BasePageViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// A new Command is built on each read. Setting Year and then Month runs TimeChanged twice,
        /// even when neither value changes.
        /// </summary>
        public ICommand TodayCommand => new Command(() =>
        {
            Year = DateTime.Today.Year;
            Month = DateTime.Today.Month;
        });

        public ICommand EventSelectedCommand => new Command<object>(async (item) => await ExecuteEventSelectedCommand(item));

        private int _month = DateTime.Today.Month;
        public int _year = DateTime.Today.Year;

        /// <summary>
        /// _maximumDate is fixed when the model is built, five months after that day.
        /// </summary>
        private DateTime _selectedDate = DateTime.Today, _minimumDate = new DateTime(2019, 4, 29), _maximumDate = DateTime.Today.AddMonths(5);

        public CalendarPageViewModel()
        {
            Events = new EventCollection();
            RefreshCalendar();
        }

        public void RefreshCalendar()
        {
            Events.Clear();
            TimeChanged();
        }
        public EventCollection Events { get; }


        public int Month
        {
            get => _month;
            set
            {
                // MonthChange runs after SetProperty whether or not the value changed.
                SetProperty(ref _month, value);
                MonthChange(value);
            }
        }

        public void MonthChange(int month)
        {
            TimeChanged();
        }
        public void YearChange(int year)
        {
            TimeChanged();
        }

        /// <summary>
        /// Being async void, callers cannot await it. Overlapping calls may finish in any order,
        /// and the last to finish sets Events.
        /// </summary>
        public async void TimeChanged()
        {
            List<CalendarEvent> items = await CMS.GetCalendar(_selectedDate, 3);

            // Clearing first leaves only the selected date's entry, dropping any entries from
            // earlier selections.
            Events.Clear();
            Events[SelectedDate] = items;
        }


        public int Year
        {
            get => _year;
            set
            {
                SetProperty(ref _year, value);
                YearChange(value);
            }
        }



        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                SetProperty(ref _selectedDate, value);
                TimeChanged();
            }
        }

        public DateTime MinimumDate
        {
            get => _minimumDate;
            set => SetProperty(ref _minimumDate, value);
        }

        public DateTime MaximumDate
        {
            get => _maximumDate;
            set => SetProperty(ref _maximumDate, value);
        }


        #region ExecuteCommands
        private async Task ExecuteEventSelectedCommand(object item)
        {
        }
        #endregion
    }
}
