/*
 * Holds the app's shared state in static fields and drives the loading and refreshing of the
 * student's profile, timetable, assessments and homework. At startup PreInit fills the fields from
 * cached storage. PostInit then logs in again, and on success RefreshGlobalData asks CMS for fresh
 * data, updates the theme, notification id and banner, and raises GeneralRefresh. Pages subscribe
 * to the parameterless events and read the static fields when notified. The remaining helpers
 * answer queries over the loaded data, such as the next session, the most recent test or the
 * homework due on a day.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using VelleVan.Models;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Todoist.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using static System.Net.WebRequestMethods;

namespace VelleVan
{
    public static class MainProgram
    {
        public static List<Subject> Assessments;
        public static Homeworks Homeworks;
        public static MainPageDetail mainPage;
        public static TimetablePageBaseViewModel timetablePage;
        public static AssessmentPageViewModel assessmentViewModel;
        public static HomePageViewModel homepageViewModel;
        public static string usernamePlaceHolder; 
        public static string passwordPlaceHolder; 
        
        /// <summary>
        /// Keyed by weekday index with 0 as Monday, since UpcomingSession maps DayOfWeek by
        /// subtracting one. ProcessedTimetableDay is TimetableDay with each day's
        /// MorningRegistration session placed first.
        /// </summary>
        public static Dictionary<int, Day> TimetableDay = new Dictionary<int, Day>();
        public static Dictionary<int, Session> MorningRegistration = new Dictionary<int, Session>();
        public static Dictionary<int, Day> ProcessedTimetableDay = new Dictionary<int, Day>();
        public static Profile Profile = new Profile();
        /// <summary>
        /// Time of the last global refresh. AppAppear skips refreshing within 30 seconds of it, and
        /// PreInit reloads it from storage.
        /// </summary>
        static DateTime lastRefresh = DateTime.Now;


        public delegate void EventHandler();
        /// <summary>
        /// Each event starts with an empty delegate, so the Notify methods can call Invoke without
        /// a null check even when no page has subscribed.
        /// </summary>
        public static event EventHandler TimetableRefresh = delegate { };
        public static event EventHandler AssessmentRefresh = delegate { };
        public static event EventHandler HomeworkRefresh = delegate { };
        public static event EventHandler ProfileRefresh = delegate { };
        public static event EventHandler BannerRefresh = delegate { };
        public static event EventHandler ThemeRefresh = delegate { };
        public static event EventHandler GeneralRefresh = delegate { };
        public static event EventHandler OnAppAppear = delegate { };


        public static SnowfallPopup snowfallPage;
        public static string appVersion = "1.99.2";
        public static bool isOffline = false;
        public static bool failedBann = false;
        public static void NotifyTimetableRefresh()
        {
            TimetableRefresh.Invoke();
        }
        public static void NotifyAssessmentRefresh()
        {
            AssessmentRefresh.Invoke();
        }
        public static void NotifyHomeworkRefresh()
        {
            HomeworkRefresh.Invoke();
        }
        public static void NotifyProfileRefresh()
        {
            ProfileRefresh.Invoke();
        }
        public static void NotifyBannerChange()
        {
            BannerRefresh.Invoke();
        }
        public static void NotifyThemeRefresh()
        {
            ThemeRefresh.Invoke();
        }
        public static void TriggerGeneralRefresh()
        {
            GeneralRefresh.Invoke();
        }
        public static void AppearApp()
        {
            OnAppAppear.Invoke();
        }

        /// <summary>
        /// Must finish before PostInit, and the MainPageDetail constructor blocks on it. The
        /// culture is fixed to en-US first so that dates saved with ToString parse back in the same
        /// format. Cached data is loaded only when storage says the user is logged in.
        /// </summary>
        public static async Task PreInit()
        {
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-US");
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo("en-US");
            // If the stored value fails to parse, TryParse writes DateTime.MinValue, so the next
            // AppAppear sees more than 30 seconds elapsed and refreshes.
            DateTime.TryParse(await Filewrite.loadDataByKey("lastrefresh", DateTime.Now.ToString()), out lastRefresh);
            if (await Filewrite.loadDataByKey("LoggedIn", "") == "true")
            {
                await LoadCacheData();
            }
        }

        /// <summary>
        /// This is async void, so the constructor that calls it returns before the login check and
        /// refresh finish.
        /// </summary>
        public static async void PostInit()
        {
            RefreshTheme();
            // Any stored token that is not exactly 40 characters, including the empty one Logout
            // writes, triggers a fresh login with forgetCookie set. Its result is ignored because
            // the LoggedIn check and login below decide what happens next.
            if (Preferences.Get("token", "").Length != 40)
            {
                await ReconfirmLogin(true);
            }
            if (await Filewrite.loadDataByKey("LoggedIn", "") != "true")
            {
                mainPage.LoginPage();
            }
            else if(!isOffline) 
            {
                string check = await CMS.Login(await Filewrite.loadDataByKey("Username", ""), await Filewrite.loadDataByKey("Password", ""));
                // Only a reply beginning with "100" counts as success and starts a full refresh.
                if (check.StartsWith("100"))
                {
                    await RefreshGlobalData();
                }
                // "800" and "900" are a connection that timed out or failed: the student stays
                // signed in with the cached data.
                else if (!check.StartsWith("800") && !check.StartsWith("900"))
                {
                    Logout();
                }
            }
        }

        /// <summary>
        /// A caller arriving while a refresh runs polls every 100 ms and then returns without
        /// refreshing again, relying on the run it waited for. The flag is cleared after the
        /// catches, so an exception still lets later refreshes run. Cancellation is ignored
        /// silently and other errors are reported.
        /// </summary>
        public static async Task RefreshGlobalData()
        {
            bool WasWaitedFor = false;
            while (IsRefreshingGlobalData)
            {
                await Task.Delay(100);
                WasWaitedFor = true;
            }
            if (WasWaitedFor)
            {
                return;
            }
            IsRefreshingGlobalData = true;
            try
            {
                // lastRefresh is stamped before fetching, so even a failed refresh counts toward
                // AppAppear's 30-second throttle.
                lastRefresh = DateTime.Now;
                Filewrite.saveDataByKey("lastrefresh", lastRefresh.ToString());
                await UpdateCMSCoreData();
                // UpdateUserMeta is async void and is not awaited, so GeneralRefresh can fire
                // before the theme, notification and banner updates complete.
                UpdateUserMeta(await Filewrite.loadDataByKey("Username", ""));
                // Update checks run at most once an hour. With no stored UpdateCheck the default
                // is five days ago, about 120 hours, so the first refresh checks.
                if ((DateTime.Now - DateTime.Parse(await Filewrite.loadDataByKey("UpdateCheck", DateTime.Now.AddDays(-5).ToString()))).TotalHours > 1)
                {
                    Filewrite.saveDataByKey("UpdateCheck", DateTime.Now.ToString());
                    CheckUpdate();
                }
                TriggerGeneralRefresh();
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception ex)
            {
                Diagnostics.ReportError(ex, null);
            }
            IsRefreshingGlobalData = false;
        }

        /// <summary>
        /// Versions are compared numerically with System.Version, so a server reply of 1.100.0
        /// counts as newer than 1.99.2 even though it sorts lower as text. A malformed version
        /// makes the constructor throw, and the catch drops it without a prompt.
        /// </summary>
        static async void CheckUpdate()
        {
            try
            {
                if (isOffline)
                {
                    return;
                }

                string ver = await HttpManager.Version();
                Version currentVersion = new Version(appVersion);
                Version latestVersion = new Version(ver);
                if (latestVersion > currentVersion)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UpdateAlert(ver);
                    });
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Opens the platform's store page only when the user picks Yes. Choosing Later does
        /// nothing, and the next hourly check can ask again.
        /// </summary>
        static async void UpdateAlert(string ver)
        {
            if (await mainPage.DisplayAlert("New Version Available", $"VelleVan {ver} is now available, would you like to update?", "Yes", "Later"))
            {
                if(Device.RuntimePlatform == Device.iOS)
                {
                    await Browser.OpenAsync("https://apps.apple.com/app/id0000000000", BrowserLaunchMode.External);
                }
                else
                {
                    await Browser.OpenAsync("https://campus-app.example", BrowserLaunchMode.External);
                }
            }
        }

        /// <summary>
        /// The four loaders run concurrently and each catches its own errors, so one unreadable
        /// cache entry does not stop the others.
        /// </summary>
        static async Task LoadCacheData()
        {
            try
            {
                await Task.WhenAll(LoadCacheGeneralInfo(), LoadCacheAssessment(), LoadCacheTimetableDay(), LoadCacheHomework());
            }
            catch(Exception ex)
            {
                Diagnostics.ReportError(ex, null);
            }
        }

        static async Task LoadCacheGeneralInfo()
        {
            try
            {
                // Any failure, including unreadable JSON, leaves Profile as a new default object
                // and skips both the notification and the theme update.
                Profile = JsonConvert.DeserializeObject<Profile>(await Filewrite.loadDataByKey("Info", ""));
                NotifyProfileRefresh();
                await ThemeManager.updateThemeAsync(Profile);
            }
            catch(Exception ex)
            {
                Profile = new Profile();
            }
        }

        static async Task LoadCacheTimetableDay()
        {
            try
            {
                TimetableDay = JsonConvert.DeserializeObject<Dictionary<int, Day>>(await Filewrite.loadDataByKey("Timetable", ""));
                MorningRegistration = JsonConvert.DeserializeObject<Dictionary<int, Session>>(await Filewrite.loadDataByKey("MorningRegistration", ""));
                // Registration sessions are added to this copy of the dictionary. A
                // MorningRegistration key with no timetable day throws KeyNotFoundException and
                // lands in the catch.
                ProcessedTimetableDay = new Dictionary<int, Day>(TimetableDay);
                foreach (var item in MorningRegistration)
                {
                    // Inserting at index 0 puts registration before every other session of that
                    // day, in both the full list and the active list.
                    ProcessedTimetableDay[item.Key].allSession.Insert(0, item.Value);
                    ProcessedTimetableDay[item.Key].activeSession.Insert(0, item.Value);
                }
                NotifyTimetableRefresh();
            }
            catch(Exception ex)
            {
                TimetableDay = new Dictionary<int, Day>();
            }
        }

        static async Task LoadCacheAssessment()
        {
            try
            {
                Assessments = JsonConvert.DeserializeObject<List<Subject>>(await Filewrite.loadDataByKey("Assessment", ""));
                NotifyAssessmentRefresh();
            }
            catch(Exception ex)
            {
                Assessments = new List<Subject>();
            }
        }

        static async Task LoadCacheHomework()
        {
            try
            {
                Homeworks = JsonConvert.DeserializeObject<Homeworks>(await Filewrite.loadDataByKey("Homework", ""));
                NotifyHomeworkRefresh();
            }
            catch (Exception ex)
            {
                Homeworks = new Homeworks();
            }
        }

        /// <summary>
        /// Returns true only when the first three characters of the login reply are "100", the same
        /// success test PostInit uses.
        /// </summary>
        public static async Task<bool> ReconfirmLogin(bool forgetCookie = false)
        {
            string USN = await Filewrite.loadDataByKey("Username", "");
            string PW = await Filewrite.loadDataByKey("Password", "");
            string check = await CMS.Login(USN, PW, forgetCookie);
            return check.Substring(0, 3) == "100";
        }

        public static async void RefreshTheme()
        {
            await mainPage.ChangeThemeAsync(Profile);
        }

        
        /// <summary>
        /// Runs unawaited from RefreshGlobalData and reports errors instead of throwing them. The
        /// external user id changes only on iOS with granted notification permission and only when
        /// the stored sid differs. Any previous id is removed first, and saving sid_for_external
        /// makes later runs skip this step.
        /// </summary>
        static async void UpdateUserMeta(string sid)
        {
            try
            {
                await HttpManager.GetUserTheme();
                christmasGiftCount = await HttpManager.GetChristmasGiftsCount();
                RefreshTheme();
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    if (OneSignalSDK.Xamarin.OneSignal.Default.NotificationPermission == OneSignalSDK.Xamarin.Core.NotificationPermission.Authorized)
                    {
                        string externalSid = await Filewrite.loadDataByKey("sid_for_external", "");
                        if (externalSid != sid)
                        {
                            if(externalSid != "")
                            {
                                await OneSignalSDK.Xamarin.OneSignal.Default.RemoveExternalUserId();
                            }
                            await OneSignalSDK.Xamarin.OneSignal.Default.SetExternalUserId(sid);
                            Filewrite.saveDataByKey("sid_for_external", sid);
                        }
                    }
                }
                NonEssentialServiceUpdate();
            }
            catch(Exception ex)
            {
                Diagnostics.ReportError(ex, null);
            }
        }

        /// <summary>
        /// A capabilities reply other than "yes" or "no" leaves the stored flag unchanged.
        /// </summary>
        public static async void NonEssentialServiceUpdate()
        {
            try
            {
                string capabilities = await HttpManager.IsCapabilitiesEnabled();
                if (capabilities == "yes")
                {
                    Filewrite.saveDataByKey("capabilities", "true");
                }
                else if (capabilities == "no")
                {
                    Filewrite.saveDataByKey("capabilities", "false");
                }

                // Remote banners are checked only after BannerIsLocal has been set to false; it
                // defaults to true.
                if (!Preferences.Get("BannerIsLocal", true))
                {
                    string previousBanner = Preferences.Get("BannerJson", "");
                    Banner banner = JsonConvert.DeserializeObject<Banner>(previousBanner);
                    Banner deserialized = await HttpManager.GetBanner(Preferences.Get("Banner", ""));
                    // && binds tighter than ||, so a fetched banner is applied when no banner is
                    // cached or its version differs from the cached one. A null fetch is never
                    // applied.
                    if (deserialized != null && (banner != null && deserialized.version != banner.version || banner == null))
                    {
                        await ThemeManager.SetBanner(deserialized);
                    }
                }
            }
            catch (Exception ex)
            {
                Diagnostics.ReportError(ex, null);
            }
        }

        /// <summary>
        /// The attempt counter steps 3, 2, 1. At 0 the method returns with no notification and
        /// nothing reported.
        /// </summary>
        static async Task UpdateCMSCoreData(int attemptsLeft = 3)
        {
            if (attemptsLeft <= 0) return;
            try
            {
                Stopwatch sw = Stopwatch.StartNew();
                await Task.WhenAll(CMS.GetProfile(), CMS.GetProcessedTimetable(), CMS.GetAssessments(2), CMS.GetHomework());
                // Shown only after all four requests finish without an exception.
                mainPage.Notification("CMS Updated");
                sw.Stop();
            }
            catch(TaskCanceledException ex)
            {
                // A cancelled request retries the whole fetch, three attempts in all.
                await UpdateCMSCoreData(attemptsLeft - 1);
            }
            catch(Exception ex)
            {
                // Any other failure is reported; the user stays signed in with the cached data.
                Diagnostics.ReportError(ex, null);
            }
        }

        /// <summary>
        /// Counts app appearances in storage. Because the count is incremented first, review
        /// prompts fall on uses 7, 14, 21 and so on. A refresh starts only when online and more
        /// than 30 seconds have passed since lastRefresh.
        /// </summary>
        public static async void AppAppear()
        {
            AppearApp();
            int uses = int.Parse(await Filewrite.loadDataByKey("UsedTime", "0"));
            uses++;
            Filewrite.saveDataByKey("UsedTime", uses.ToString());
            if (uses % 7 == 0) //Request Review every 7 uses
            {
                RequestReviewDelayed();
            }
            if ((DateTime.Now - lastRefresh).TotalSeconds > 30 && !isOffline)
            {
                await RefreshGlobalData();
            }
        }

        /// <summary>
        /// Waits five seconds before asking, without blocking the caller.
        /// </summary>
        public static async void RequestReviewDelayed()
        {
            await Task.Delay(5000);
            App.ReviewPrompt.RequestReview();
        }

        /// <summary>
        /// Clears the notification user id, the stored sid, the failure counter, the LoggedIn flag
        /// and the token, then shows the login page. The empty token makes the next PostInit
        /// attempt a fresh login.
        /// </summary>
        public static async void Logout()
        {
            await OneSignalSDK.Xamarin.OneSignal.Default.RemoveExternalUserId();
            Filewrite.saveDataByKey("sid_for_external", "");
            FailedTime = 0;
            Filewrite.saveDataByKey("LoggedIn", "false");
            Preferences.Set("token", "");
            mainPage.LoginPage();
        }

        /// <summary>
        /// Returns the first subject whose name matches exactly, or null. Assessments must already
        /// be loaded, because a null list throws.
        /// </summary>
        public static Subject GetSubjectByName(string subject)
        {
            for (int i = 0; i < Assessments.Count; i++)
            {
                if (Assessments[i].subjectName == subject)
                {
                    return Assessments[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same linear search as GetSubjectByName, but matching className.
        /// </summary>
        public static Subject GetSubjectByClass(string _class)
        {
            for (int i = 0; i < Assessments.Count; i++)
            {
                if (Assessments[i].className == _class)
                {
                    return Assessments[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Needs at least five weekday entries. On Saturday or Sunday it returns Monday's first
        /// session. On a weekday it returns the first session, in list order, that starts after the
        /// current time; otherwise it returns the next day's first, wrapping to Monday after
        /// Friday. Example: Wednesday is DayOfWeek 3, which maps to key 2, and if all its sessions
        /// have started, key 3's first is returned.
        /// </summary>
        public static Session UpcomingSession()
        {
            if (ProcessedTimetableDay.Count >= 5 && ProcessedTimetableDay.Count > 0)
            {
                int today = (int)DateTime.Now.DayOfWeek;
                TimeSpan time = DateTime.Now.TimeOfDay;
                if(today == 0 || today == 6)
                {
                    List<Session> sessions = ProcessedTimetableDay[0].activeSession;
                    if(sessions.Count > 0)
                    {
                        return sessions[0];
                    }
                    else
                    {
                        return null;
                    }
                }
                today--;
                List<Session> todaySessions = ProcessedTimetableDay[today].activeSession;
                if(todaySessions.Count <= 0)
                {
                    return null;
                }
                for (int i = 0; i < todaySessions.Count; i++)
                {
                    if (time < todaySessions[i].startTime)
                    {
                        return todaySessions[i];
                    }
                }
                if(today >= 4)
                {
                    List<Session> sessions = ProcessedTimetableDay[0].activeSession;
                    if (sessions.Count > 0)
                    {
                        return sessions[0];
                    }
                    else
                    {
                        return null;
                    }
                }
                if(ProcessedTimetableDay[today + 1].activeSession.Count > 0)
                {
                    return ProcessedTimetableDay[today + 1].activeSession[0];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Stamps each considered test with its subject and class names and keys past-dated tests
        /// by their date. It returns the test with the latest key, and future or unparsable dates
        /// are skipped.
        /// </summary>
        public static Test MostRecentTest()
        {
            if(Assessments == null || Assessments.Count < 1)
            {
                return null;
            }
            Dictionary<DateTime, Test> pairs = new Dictionary<DateTime, Test>();
            foreach (var subject in Assessments)
            {
                // Only each subject's first test is considered; a subject with no tests is skipped.
                if (subject.tests.Count == 0) continue;
                Test firstTest = subject.tests[0];
                firstTest.subject = subject.subjectName;
                firstTest.className = subject.className;
                if (DateTime.TryParse(firstTest.date, out DateTime result))
                {
                    if(DateTime.Now > result)
                    {
                        // Equal dates are made unique by adding minutes, so a second test at 09:00
                        // is keyed 09:01. Of two same-time tests, the one from the later subject
                        // therefore wins.
                        while (pairs.ContainsKey(result))
                        {
                            result = result.AddMinutes(1);
                        }
                        pairs.Add(result, firstTest);
                    }
                    
                }
            }
            if(pairs.Count > 0)
            {
                var keys = from d in pairs.Keys
                           orderby d descending
                           select d;
                return pairs[keys.ElementAt(0)];
            }
            return null;
        }

        /// <summary>
        /// Returns the earliest homework due on or after the given day, comparing dates only.
        /// Returns null when nothing qualifies or Homeworks is not loaded.
        /// </summary>
        public static Homework LatestHomework(DateTime date)
        {
            if(Homeworks != null)
            {
                var sortedHomework = from x in Homeworks.homeworks
                            where x.parsedDatetime.Date >= date.Date
                            orderby x.parsedDatetime ascending
                            select x;
                return sortedHomework.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Collects all homework that shares the due date of LatestHomework's result. Example:
        /// asked for Monday with nothing due until Wednesday, it returns every Wednesday item. When
        /// nothing is found it returns an empty list instead of null.
        /// </summary>
        public static List<Homework> HomeworkOnDay(DateTime date)
        {
            if (Homeworks != null)
            {
                Homework latestHM = LatestHomework(date);

                if (latestHM != null)
                {
                    return (from x in Homeworks.homeworks where x.parsedDatetime.Date == latestHM.parsedDatetime.Date select x).ToList();
                }
                else
                {
                    return new List<Homework>();
                }
            }
            return new List<Homework>();
        }

        /// <summary>
        /// Searches the merged resource dictionaries in order and returns the first PrimaryAccent
        /// found, or black if none defines it. The tab bar colour uses this after each
        /// ThemeRefresh.
        /// </summary>
        public static Color housePrimaryColor()
        {
            foreach (ResourceDictionary dict in Application.Current.Resources.MergedDictionaries)
            {
                if (dict.ContainsKey("PrimaryAccent"))
                {
                    return (Color)dict["PrimaryAccent"];
                }
            }
            return Color.Black;
        }
        public static Color houseSecondaryColor()
        {
            foreach (ResourceDictionary dict in Application.Current.Resources.MergedDictionaries)
            {
                if (dict.ContainsKey("SecondaryAccent"))
                {
                    return (Color)dict["SecondaryAccent"];
                }
            }
            return Color.Black;
        }
        public static System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
        /// <summary>
        /// Guards RefreshGlobalData against overlapping runs and is set and cleared only there.
        /// </summary>
        static bool IsRefreshingGlobalData = false;
        /// <summary>
        /// Reset to 0 by Logout.
        /// </summary>
        public static int FailedTime = 0;
        public static int christmasGiftCount = 0;
    }
}
