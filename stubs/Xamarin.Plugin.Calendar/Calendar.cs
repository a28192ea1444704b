// Stand-in for Xamarin.Plugin.Calendar: a plain Forms view that shows its header template, one
// button per day of the shown month (a tap selects the day), and the selected day's events
// through EventTemplate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Models;

namespace Xamarin.Plugin.Calendar.Models
{
    /// <summary>Events by day; a change raises CollectionChanged so the calendar redraws.</summary>
    public class EventCollection : Dictionary<DateTime, ICollection>
    {
        public event EventHandler CollectionChanged;

        public new ICollection this[DateTime date]
        {
            get => base[date.Date];
            set
            {
                base[date.Date] = value;
                CollectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public new void Clear()
        {
            base.Clear();
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Xamarin.Plugin.Calendar.Controls
{
    public class Calendar : ContentView
    {
        static BindableProperty Redrawing(string name, Type type, object defaultValue, BindingMode mode = BindingMode.OneWay)
        {
            return BindableProperty.Create(name, type, typeof(Calendar), defaultValue, mode, propertyChanged: (b, o, n) => ((Calendar)b).Redraw());
        }

        /// <summary>
        /// Properties made here only hold a value and never trigger Redraw, so the colours,
        /// ShowMonthPicker and the minimum and maximum dates change nothing on screen, unlike the
        /// plugin, which applies them.
        /// </summary>
        static BindableProperty Plain(string name, Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(Calendar), defaultValue);
        }

        public static readonly BindableProperty EventsProperty = BindableProperty.Create(nameof(Events), typeof(EventCollection), typeof(Calendar), null, propertyChanged: (b, o, n) => ((Calendar)b).OnEventsChanged((EventCollection)o, (EventCollection)n));
        public static readonly BindableProperty MonthProperty = Redrawing(nameof(Month), typeof(int), DateTime.Today.Month, BindingMode.TwoWay);
        public static readonly BindableProperty YearProperty = Redrawing(nameof(Year), typeof(int), DateTime.Today.Year, BindingMode.TwoWay);
        public static readonly BindableProperty SelectedDateProperty = Redrawing(nameof(SelectedDate), typeof(DateTime), DateTime.Today, BindingMode.TwoWay);
        public static readonly BindableProperty MinimumDateProperty = Plain(nameof(MinimumDate), typeof(DateTime), DateTime.MinValue);
        public static readonly BindableProperty MaximumDateProperty = Plain(nameof(MaximumDate), typeof(DateTime), DateTime.MaxValue);
        public static readonly BindableProperty HeaderSectionTemplateProperty = Redrawing(nameof(HeaderSectionTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty EventTemplateProperty = Redrawing(nameof(EventTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty ShowMonthPickerProperty = Plain(nameof(ShowMonthPicker), typeof(bool), true);
        public static readonly BindableProperty DaysTitleColorProperty = Plain(nameof(DaysTitleColor), typeof(Color), Color.Default);
        public static readonly BindableProperty TodayOutlineColorProperty = Plain(nameof(TodayOutlineColor), typeof(Color), Color.Default);
        public static readonly BindableProperty MonthLabelColorProperty = Plain(nameof(MonthLabelColor), typeof(Color), Color.Default);
        public static readonly BindableProperty SelectedDateColorProperty = Plain(nameof(SelectedDateColor), typeof(Color), Color.Default);
        public static readonly BindableProperty SelectedDayBackgroundColorProperty = Plain(nameof(SelectedDayBackgroundColor), typeof(Color), Color.Default);
        public static readonly BindableProperty SelectedDayTextColorProperty = Plain(nameof(SelectedDayTextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty EventIndicatorColorProperty = Plain(nameof(EventIndicatorColor), typeof(Color), Color.Default);
        public static readonly BindableProperty EventIndicatorSelectedColorProperty = Plain(nameof(EventIndicatorSelectedColor), typeof(Color), Color.Default);
        public static readonly BindableProperty ArrowsColorProperty = Plain(nameof(ArrowsColor), typeof(Color), Color.Default);

        public EventCollection Events { get => (EventCollection)GetValue(EventsProperty); set => SetValue(EventsProperty, value); }
        public int Month { get => (int)GetValue(MonthProperty); set => SetValue(MonthProperty, value); }
        public int Year { get => (int)GetValue(YearProperty); set => SetValue(YearProperty, value); }
        public DateTime SelectedDate { get => (DateTime)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
        public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
        public DataTemplate HeaderSectionTemplate { get => (DataTemplate)GetValue(HeaderSectionTemplateProperty); set => SetValue(HeaderSectionTemplateProperty, value); }
        public DataTemplate EventTemplate { get => (DataTemplate)GetValue(EventTemplateProperty); set => SetValue(EventTemplateProperty, value); }
        public bool ShowMonthPicker { get => (bool)GetValue(ShowMonthPickerProperty); set => SetValue(ShowMonthPickerProperty, value); }
        public Color DaysTitleColor { get => (Color)GetValue(DaysTitleColorProperty); set => SetValue(DaysTitleColorProperty, value); }
        public Color TodayOutlineColor { get => (Color)GetValue(TodayOutlineColorProperty); set => SetValue(TodayOutlineColorProperty, value); }
        public Color MonthLabelColor { get => (Color)GetValue(MonthLabelColorProperty); set => SetValue(MonthLabelColorProperty, value); }
        public Color SelectedDateColor { get => (Color)GetValue(SelectedDateColorProperty); set => SetValue(SelectedDateColorProperty, value); }
        public Color SelectedDayBackgroundColor { get => (Color)GetValue(SelectedDayBackgroundColorProperty); set => SetValue(SelectedDayBackgroundColorProperty, value); }
        public Color SelectedDayTextColor { get => (Color)GetValue(SelectedDayTextColorProperty); set => SetValue(SelectedDayTextColorProperty, value); }
        public Color EventIndicatorColor { get => (Color)GetValue(EventIndicatorColorProperty); set => SetValue(EventIndicatorColorProperty, value); }
        public Color EventIndicatorSelectedColor { get => (Color)GetValue(EventIndicatorSelectedColorProperty); set => SetValue(EventIndicatorSelectedColorProperty, value); }
        public Color ArrowsColor { get => (Color)GetValue(ArrowsColorProperty); set => SetValue(ArrowsColorProperty, value); }

        public string MonthText => CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(Month);
        public ICommand PrevMonthCommand { get; }
        public ICommand NextMonthCommand { get; }

        public Calendar()
        {
            PrevMonthCommand = new Command(() => ShowMonth(-1));
            NextMonthCommand = new Command(() => ShowMonth(1));
            Redraw();
        }

        void ShowMonth(int step)
        {
            var first = new DateTime(Year, Month, 1).AddMonths(step);
            Year = first.Year;
            Month = first.Month;
            OnPropertyChanged(nameof(MonthText));
        }

        void OnEventsChanged(EventCollection oldEvents, EventCollection newEvents)
        {
            if (oldEvents != null)
            {
                oldEvents.CollectionChanged -= OnEventsCollectionChanged;
            }
            if (newEvents != null)
            {
                newEvents.CollectionChanged += OnEventsCollectionChanged;
            }
            Redraw();
        }

        void OnEventsCollectionChanged(object sender, EventArgs e) => Redraw();

        ICollection EventsOn(DateTime day) => Events != null && Events.TryGetValue(day.Date, out ICollection items) ? items : null;

        /// <summary>Header, the month's day buttons, then the selected day's events.</summary>
        void Redraw()
        {
            var page = new StackLayout();
            if (HeaderSectionTemplate != null)
            {
                var header = (View)HeaderSectionTemplate.CreateContent();
                header.BindingContext = this;
                page.Children.Add(header);
            }
            var days = new FlexLayout { Wrap = Xamarin.Forms.FlexWrap.Wrap };
            // Only the shown month's days get buttons, with no row of weekday titles like the one
            // the plugin draws in DaysTitleColor.
            for (var day = new DateTime(Year, Month, 1); day.Month == Month; day = day.AddDays(1))
            {
                DateTime date = day;
                // The plugin paints the selected day and draws a dot for days with events, but
                // this stub writes both into the button text: the 5th, selected and holding one
                // event, reads "5*•", and a plain day reads just "5".
                string marks = (date == SelectedDate.Date ? "*" : "") + (EventsOn(date)?.Count > 0 ? "•" : "");
                var button = new Button { Text = date.Day + marks, WidthRequest = 40 };
                button.Clicked += (s, e) => SelectedDate = date;
                days.Children.Add(button);
            }
            page.Children.Add(days);
            ICollection events = EventsOn(SelectedDate);
            if (EventTemplate != null && events != null)
            {
                foreach (object item in events)
                {
                    var view = (View)EventTemplate.CreateContent();
                    view.BindingContext = item;
                    page.Children.Add(view);
                }
            }
            Content = page;
        }
    }
}
