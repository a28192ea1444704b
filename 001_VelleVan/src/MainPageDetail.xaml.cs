/*
 * Builds the app's tabbed main page and adds a timetable tab and an assessments tab, using
 * desktop-style pages on non-phone devices and navigation-wrapped pages on phones. It then
 * registers itself in MainProgram.mainPage so the static MainProgram code can show login, popups,
 * alerts and theme changes through it. The constructor blocks on MainProgram.PreInit so cached
 * data is loaded before the tabs first appear. It then subscribes to ThemeRefresh and starts
 * PostInit. Each UI method moves its work to the main thread, so callers on background threads can
 * use them.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using VelleVan.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageDetail : TabbedPage
    {
        public MainPageDetail()
        {
            InitializeComponent();
            // Set before PreInit and PostInit run, because PostInit's theme refresh and login
            // checks call back through MainProgram.mainPage.
            MainProgram.mainPage = this;
            if (Device.Idiom != TargetIdiom.Phone)
            {
                TimetablePageDesktop ttPage = new TimetablePageDesktop();
                ttPage.IconImageSource = "schedule.png";
                ttPage.Title = "Timetable";
                Children.Insert(1, ttPage);
                Assessments assessPage = new Assessments();
                assessPage.IconImageSource = "assessment.png";
                assessPage.Title = "Assessments";
                // Index 3 counts the timetable tab already inserted at index 1.
                Children.Insert(3, assessPage);
            }
            else
            {
                TimetablePage ttPage = new TimetablePage();
                ttPage.IconImageSource = "schedule.png";
                ttPage.Title = "Timetable";
                Children.Insert(1, ttPage);
                NavigationPage assessPage = new NavigationPage(new AssessmentPage());
                assessPage.IconImageSource = "assessment.png";
                assessPage.Title = "Assessments";
                Children.Insert(3, assessPage);
            }
            Task.Run(() => { return MainProgram.PreInit(); }).GetAwaiter().GetResult();  //Synchronous method for giving timetable an actual schedule to show upon viewload.
            MainProgram.ThemeRefresh += RefreshTabBarColor;
            MainProgram.PostInit();
        }

        public void RefreshTabBarColor()
        {
            Device.InvokeOnMainThreadAsync(() => SelectedTabColor = MainProgram.housePrimaryColor());
        }
        public void LoginPage()
        {
            // The returned task is not awaited, so the caller continues before the modal appears.
            // Notification, SystemAlert and Celebration behave the same way.
            Device.InvokeOnMainThreadAsync(() => Navigation.PushModalAsync(new LoginPage()));
        }

        public void Notification(String message)
        {
            Device.InvokeOnMainThreadAsync(() => Navigation.PushPopupAsync(new AlertPopupPage(message)));
        }

        public void SystemAlert(String title, String message)
        {
            Device.InvokeOnMainThreadAsync(async () => await Application.Current.MainPage.DisplayAlert(title, message, "OK"));
        }

        public void Celebration()
        {
            Device.InvokeOnMainThreadAsync(() => Navigation.PushPopupAsync(new CelebrationPopup()));
        }

        public async Task ChangeThemeAsync(Profile profile)
        {
            await Device.InvokeOnMainThreadAsync(async () => await ThemeManager.updateThemeAsync(profile));
        }
    }
}
