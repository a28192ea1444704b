/*
 * View model behind the home page: it shows the student's profile, house colours, a banner, a
 * ranked set of widgets, a fixed list of modules and capabilities, and the current and next class.
 * The constructor registers itself on MainProgram, subscribes handlers to its refresh events,
 * builds the widgets, loads the banner, adds the modules, and starts a 20-second timer that reruns
 * the timetable check on the main thread. Widgets first load from cache and are then re-sorted by
 * Relevancy; RefreshData later refreshes them again. Class status is worked out only once
 * MainProgram holds five processed timetable days.
 */
using Microcharts.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelleVan.Modules;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;

namespace VelleVan
{
    public class HomePageViewModel : BasePageViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by TimetableRefresh to MainProgram's upcoming session on a workday. GoToTimetable
        /// uses its day to pick which timetable day to open, and falls back to today when it is
        /// null.
        /// </summary>
        public Models.Session upSession;
        /// <summary>
        /// This class never assigns it; while it is null, GoToAssessment only switches tab.
        /// </summary>
        public Models.Test recentTest;
        public HomePage homepage;
        Color _primaryHouseColor;
        Color _secondaryHouseColor;
        /// <summary>
        /// Becomes true the first time TimetableRefresh finds five processed days. Until then
        /// RefreshData skips the timetable step.
        /// </summary>
        bool timetableRefreshed = false;
        bool _isRefreshing = false;
        bool _widgetBoardVisible = false;
        bool _nextClassVisibility = false;
        bool _currentClassVisibility = false;
        bool _capabilityVisibility = false;
        double _currentClassProgress = 0;

        public ICommand timetable { get; private set; }
        public ICommand assessment { get; private set; }
        public ICommand examtimetable { get; private set; }
        public ICommand attendance { get; private set; }
        /// <summary>
        /// Awaits the global data refresh and then clears IsRefreshing. A new Command is built on
        /// each read of the property.
        /// </summary>
        public ICommand RefreshCommand => new Command(val => { RefreshEverything(); });

        /// <summary>
        /// Master list in construction order. Widgets and secondWidgets are rebuilt from it by
        /// RefreshRelevancy, so new widgets must be added here.
        /// </summary>
        ObservableCollection<WidgetBase> _widgets = new ObservableCollection<WidgetBase>();
        public ObservableCollection<WidgetBase> Widgets
        {
            get => _widgets;
            set => SetProperty(ref _widgets, value);
        }

        /// <summary>
        /// Holds every sorted widget except the top two. It decides whether the widget board is
        /// shown.
        /// </summary>
        ObservableCollection<WidgetBase> _secondWidgets = new ObservableCollection<WidgetBase>();
        public ObservableCollection<WidgetBase> secondWidgets
        {
            get => _secondWidgets;
            set => SetProperty(ref _secondWidgets, value);
        }

        ObservableCollection<ModuleBase> _modules = new ObservableCollection<ModuleBase>();
        public ObservableCollection<ModuleBase> Modules
        {
            get => _modules;
            set => SetProperty(ref _modules, value);
        }

        ObservableCollection<ModuleBase> _capabilities = new ObservableCollection<ModuleBase>();
        public ObservableCollection<ModuleBase> Capabilities
        {
            get => _capabilities;
            set => SetProperty(ref _capabilities, value);
        }

        ObservableCollection<Models.Session> _sessions = new ObservableCollection<Models.Session>();
        public ObservableCollection<Models.Session> Sessions
        {
            get => _sessions;
            set => SetProperty(ref _sessions, value);
        }

        public Models.Session _currentSession = new Models.Session();
        public Models.Session currentSession
        {
            get => _currentSession;
            set => SetProperty(ref _currentSession, value);
        }

        public Models.Session _nextSession = new Models.Session();
        public Models.Session nextSession
        {
            get => _nextSession;
            set => SetProperty(ref _nextSession, value);
        }

        /// <summary>
        /// Default banner until BannerRefresh assigns one. For html banners that happens only after
        /// the stored HTML has been loaded.
        /// </summary>
        Banner _banner = new Banner()
        {
            name = "Mountains",
            id = "Mountains",
            description = "A living mountain full of colors...",
            type = "html",
            webViewSource = ThemeManager.DefaultMountainHtml()
        };
        public Banner Banner
        {
            get => _banner;
            set => SetProperty(ref _banner, value);
        }

        double _toolHeight = 48;
        public double ToolHeight
        {
            get => _toolHeight;
            set => SetProperty(ref _toolHeight, value);
        }

        double _iconSize = 28;
        public double IconSize
        {
            get => _iconSize;
            set => SetProperty(ref _iconSize, value);
        }

        public Color primaryHouseColor
        {
            get => _primaryHouseColor;
            set => SetProperty(ref _primaryHouseColor, value);
        }

        public Color secondaryHouseColor
        {
            get => _secondaryHouseColor;
            set => SetProperty(ref _secondaryHouseColor, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool WidgetBoardVisible
        {
            get => _widgetBoardVisible;
            set => SetProperty(ref _widgetBoardVisible, value);
        }

        public bool nextClassVisibility
        {
            get => _nextClassVisibility;
            set => SetProperty(ref _nextClassVisibility, value);
        }

        public bool currentClassVisibility
        {
            get => _currentClassVisibility;
            set => SetProperty(ref _currentClassVisibility, value);
        }

        public bool capabilityVisibility
        {
            get => _capabilityVisibility;
            set => SetProperty(ref _capabilityVisibility, value);
        }

        public double currentClassProgress
        {
            get => _currentClassProgress;
            set => SetProperty(ref _currentClassProgress, value);
        }

        string _greetingText = "";
        public string greetingText
        {
            get => _greetingText;
            set => SetProperty(ref _greetingText, value);
        }

        string _name = "";
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        string _number = "";
        public string Number
        {
            get => _number;
            set => SetProperty(ref _number, value);
        }

        string _class = "";
        public string Class
        {
            get => _class;
            set => SetProperty(ref _class, value);
        }

        string _house = "";
        public string House
        {
            get => _house;
            set => SetProperty(ref _house, value);
        }

        public async void BannerRefresh()
        {
            // The "Banner" preference holds the chosen banner id and defaults to the Mountains
            // banner.
            string selectedBanner = Preferences.Get("Banner", "Mountains");
            List<Banner> banners = ThemeManager.DefaultLocalBanners();

            Banner banner = banners.FirstOrDefault(x => x.id == selectedBanner);

            // An id that is not among the built-in banners means a custom banner stored as JSON
            // under "BannerJson". An empty value falls back to Mountains.
            if (banner == null)
            {
                string custombanner = Preferences.Get("BannerJson", "");
                if (custombanner != "")
                {
                    banner = JsonConvert.DeserializeObject<Banner>(custombanner);
                }
                else banner = banners.FirstOrDefault(x => x.id == "Mountains");
            }

            // Local banners come from embedded resources named by id. For "house" banners, "House"
            // in the id is replaced with the profile's house, so an id such as "HouseBanner" with
            // house "Red" loads VelleVan.Images.Banner.RedBanner.png.
            if (banner.isLocal)
            {
                if (banner.type == "img")
                {
                    ImageSource LocalImage = ImageSource.FromResource("VelleVan.Images.Banner." + banner.id + ".png", typeof(AccountPageViewModel).GetTypeInfo().Assembly);
                    if (LocalImage != null)
                    {
                        banner.BannerImg = LocalImage;
                    }
                }
                else if (banner.type == "house")
                {
                    ImageSource LocalImage = ImageSource.FromResource("VelleVan.Images.Banner." + banner.id.Replace("House", MainProgram.Profile.House) + ".png", typeof(AccountPageViewModel).GetTypeInfo().Assembly);
                    if (LocalImage != null)
                    {
                        banner.BannerImg = LocalImage;
                    }
                }
            }
            else if (banner.type == "html")
            {
                // Custom html banners read their saved HTML by key, process it and wrap it as a
                // web view source.
                string input = await Filewrite.loadDataByKey("BannerHtml", "");
                banner.webViewSource = ThemeManager.GetBannerWebviewSource(ThemeManager.ProcessHtmlFile(input));
            }
            else if (banner.type == "img")
            {
                // A custom image banner is read from disk under the key "BannerImg".
                banner.BannerImg = ImageService.GetFromDisk("BannerImg");
            }

            // The whole Banner object is replaced rather than edited in place, so bindings see the
            // new banner through the setter.
            Banner = banner;
        }

        async void RefreshEverything()
        {
            await MainProgram.RefreshGlobalData();
            IsRefreshing = false;
        }

        public HomePageViewModel(HomePage _homepage)
        {
            // The global reference is set before the event subscriptions, so MainProgram can reach
            // this instance while its handlers run.
            MainProgram.homepageViewModel = this;
            timetable = new Command(() => { GoToTimetable(); });
            assessment = new Command(() => { GoToAssessment(); });
            examtimetable = new Command(() => { GoToExamTimetable(); });
            attendance = new Command(() => { GoToAttendance(); });
            // ProfileRefresh, ThemeRefresh and BannerRefresh copy global state into this model.
            // OnAppAppear and TimetableRefresh update class status, and GeneralRefresh runs the
            // full RefreshData.
            MainProgram.ProfileRefresh += ProfileRefresh;
            MainProgram.ThemeRefresh += ThemeRefresh;
            MainProgram.BannerRefresh += BannerRefresh;
            MainProgram.OnAppAppear += ImmediateUpdate;
            MainProgram.TimetableRefresh += TimetableRefresh;
            MainProgram.GeneralRefresh += RefreshData;
            homepage = _homepage;

            //Load page elements
            WidgetConstruct();
            BannerRefresh();

            //Load Page Modules
            Modules.Add(new ModuleWebCMS() { viewModel = this });
            Modules.Add(new ModuleExamTimetable() { viewModel = this });
            Modules.Add(new ModuleHomeWork() { viewModel = this });
            Modules.Add(new ModuleAttendance() { viewModel = this });
            Modules.Add(new ModuleBulletin() { viewModel = this });
            Modules.Add(new ModuleCalendar() { viewModel = this });
            Modules.Add(new ModuleNotice() { viewModel = this });
            Modules.Add(new ModuleReport() { viewModel = this });
            Modules.Add(new ModuleActivity() { viewModel = this });
            Modules.Add(new ModuleEcaAttendance() { viewModel = this });
            Modules.Add(new ModuleCourseInfo() { viewModel = this });
            Modules.Add(new ModuleLeave() { viewModel = this });
            Capabilities.Add(new CapabilityLeave() { viewModel = this });

            // Returning true keeps the timer repeating every 20 seconds. The update is marshalled
            // to the main thread because it sets bound properties.
            Device.StartTimer(TimeSpan.FromSeconds(20), () =>
            {
                Device.InvokeOnMainThreadAsync(() => { ImmediateUpdate(); });
                return true;
            });

            //Load widget cache
            LoadWidgetCache();

            CapabilityRefresh();
        }

        /// <summary>
        /// Caches load one at a time in construction order. Relevancy is re-sorted only after all
        /// of them have loaded.
        /// </summary>
        public async void LoadWidgetCache()
        {
            foreach (var widget in _widgets)
            {
                await widget.LoadCache();
            }

            RefreshRelevancy();
        }

        public void WidgetConstruct()
        {
            _widgets.Add(new WidgetHomework() { Homepage = this });
            _widgets.Add(new WidgetNotice() { Homepage = this });
            _widgets.Add(new WidgetAssessment() { Homepage = this });
            _widgets.Add(new WidgetBulletin() { Homepage = this });
            _widgets.Add(new WidgetEvents() { Homepage = this });
            _widgets.Add(new WidgetExam() { Homepage = this });
        }

        public void RefreshRelevancy()
        {
            // Sorts by Relevancy, highest first. OrderByDescending is stable, so widgets with
            // equal relevancy keep construction order. With the six widgets built here,
            // secondWidgets gets the last four.
            Widgets = new ObservableCollection<WidgetBase>(_widgets.OrderByDescending(x => x.Relevancy).ToList());
            secondWidgets = new ObservableCollection<WidgetBase>(Widgets.Skip(2).ToList());

            // The board is shown only when at least one widget outside the top two is visible; the
            // top two are never counted.
            bool any = false;
            foreach (var widget in secondWidgets)
            {
                if (widget.Visible)
                {
                    any = true;
                    break;
                }
            }

            WidgetBoardVisible = any;
        }

        public async void CapabilityRefresh()
        {
            // Only the exact stored string "true" shows capabilities. A missing key reads as
            // "false" and hides them.
            if (await Filewrite.loadDataByKey("capabilities", "false") == "true")
            {
                capabilityVisibility = true;
            }
            else capabilityVisibility = false;

        }

        public void ImmediateUpdate()
        {
            TimetableRefresh();
        }

        public async void RefreshData()
        {
            // The timetable is rerun here only after an earlier TimetableRefresh has seen five
            // processed days.
            if (timetableRefreshed)
            {
                TimetableRefresh();
            }

            // Widgets refresh one after another in construction order, not in sorted order.
            foreach (var widget in _widgets)
            {
                await widget.Refresh();
            }

            RefreshRelevancy();
            CapabilityRefresh();
        }

        public void ProfileRefresh()
        {
            Name = MainProgram.Profile.Name;
            Number = MainProgram.Profile.Number;
            Class = MainProgram.Profile.Class;
            House = MainProgram.Profile.House;
        }

        public void ThemeRefresh()
        {
            primaryHouseColor = MainProgram.housePrimaryColor();
            secondaryHouseColor = MainProgram.houseSecondaryColor();
            homepage.SetBanner(primaryHouseColor, secondaryHouseColor);

            BannerRefresh();
        }

        /// <summary>
        /// Sets the next-class and current-class fields from MainProgram's processed timetable. Any
        /// exception is swallowed, leaving the previous values shown.
        /// </summary>
        public async void TimetableRefresh()
        {
            try
            {
                // Requires exactly five processed days, one per weekday. With any other count,
                // nothing here changes.
                if (MainProgram.ProcessedTimetableDay.Count == 5)
                {
                    timetableRefreshed = true;
                    if (isWorkday(DateTime.Now))
                    {
                        upSession = MainProgram.UpcomingSession();
                        if (upSession != null)
                        {
                            nextClassVisibility = true;
                            nextSession = upSession;
                        }
                        else
                        {
                            nextClassVisibility = false;
                        }

                        // Maps DayOfWeek to a Monday-based index: Monday (1) becomes 0 and Friday
                        // (5) becomes 4.
                        int today = (int)DateTime.Now.DayOfWeek;
                        if (today == 0 || today == 6) today = 1;
                        today = today - 1;

                        List<Models.Session> activeSess = MainProgram.ProcessedTimetableDay[today].activeSession;
                        TimeSpan time = DateTime.Now.TimeOfDay;
                        for (int i = 0; i < activeSess.Count; i++)
                        {
                            Models.Session cur = activeSess[i];
                            // The comparisons are strict, so at exactly a session's start or end
                            // time it is not treated as current.
                            if (cur.startTime < time && cur.endTime > time)
                            {
                                currentClassVisibility = true;
                                // Fraction of the session that has elapsed. For example, a
                                // 9:00–9:40 session checked at 9:10 gives 600 / 2400 = 0.25.
                                currentClassProgress = (time.TotalSeconds - cur.startTime.TotalSeconds) / (cur.endTime.TotalSeconds - cur.startTime.TotalSeconds);

                                // Reassigned only when a different Session object becomes current.
                                // The progress value above is updated on every tick.
                                if (currentSession != cur)
                                {
                                    currentSession = cur;
                                }

                                // Stops at the first session covering the current time; later
                                // overlapping sessions are ignored.
                                return;
                            }
                        }

                        // Reached when no session on today's list covers the current time.
                        currentClassVisibility = false;
                    }
                    else
                    {
                        currentClassVisibility = false;
                        nextClassVisibility = false;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only Saturday and Sunday count as non-workdays; holidays are not considered.
        /// </summary>
        bool isWorkday(DateTime date) => date.DayOfWeek != DayOfWeek.Sunday && date.DayOfWeek != DayOfWeek.Saturday;

        /// <summary>
        /// Picks a greeting from the current hour. For example, 05:30 has hour 5 and gives "Staying
        /// up late", and any time from 23:00 gives "Sweet Dreams". Nothing in this class calls it.
        /// </summary>
        public void UpdateGreetingMessage()
        {
            DateTime date = DateTime.Now;

            if (date.Hour < 3)
            {
                greetingText = "Sweet Dreams";
                return;
            }
            else if (date.Hour < 6)
            {
                greetingText = "Staying up late";
                return;
            }
            else if (date.Hour < 7)
            {
                greetingText = "Morning";
                return;
            }
            else if (date.Hour < 12)
            {
                greetingText = "Good Morning";
                return;
            }
            else if (date.Hour < 18)
            {
                greetingText = "Good Afternoon";
                return;
            }
            else if (date.Hour < 21)
            {
                greetingText = "Good Evening";
                return;
            }
            else if (date.Hour < 23)
            {
                greetingText = "Good Night";
                return;
            }
            else
            {
                greetingText = "Sweet Dreams";
                return;
            }
        }


        public void GoToTimetable()
        {
            // Switches to the second tab before selecting a day, so the day is selected on the
            // timetable page.
            MainProgram.mainPage.CurrentPage = MainProgram.mainPage.Children[1]; //Timetable Tab
            if (upSession != null)
            {
                // The upcoming session's day is passed as the index of the day to select.
                MainProgram.timetablePage.SelectDay(upSession.day);
            }
            else
            {
                // Converts DayOfWeek to a Monday-based index, so Monday is 0; Saturday and Sunday
                // fold onto Monday, as the timetable tab opens on weekends.
                int today = (int)DateTime.Now.DayOfWeek;
                MainProgram.timetablePage.SelectDay(today == 0 || today == 6 ? 0 : today - 1);
            }
        }
        public void GoToAssessment()
        {
            // Tab index 3 is assumed to be assessments. With no recent test yet, only the tab
            // opens.
            MainProgram.mainPage.CurrentPage = MainProgram.mainPage.Children[3];
            if (recentTest != null)
            {
                MainProgram.assessmentViewModel.SelectedSubject(recentTest.className, false);
            }
        }
        public async void GoToExamTimetable()
        {
            // A new page is created on each call and pushed, animated, onto the home page's
            // navigation stack.
            ExamTimetablePage page = new ExamTimetablePage();
            await homepage.Navigation.PushAsync(page, true);
        }
        public async void GoToAttendance()
        {
            // Same pattern as the exam timetable: a fresh page is pushed on each call.
            AttendancePage page = new AttendancePage();
            await homepage.Navigation.PushAsync(page, true);
        }


    }
}
