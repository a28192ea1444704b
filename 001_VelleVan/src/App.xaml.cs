/*
 * Sets up the application: file writing, the main page, homework sync, the shared view model, and
 * then push notifications with a permission prompt. App Center starts at launch, and each resume
 * calls MainProgram.AppAppear.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OneSignalSDK.Xamarin;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Calendars.Abstractions;
using Plugin.Calendars;
using VelleVan.Models;
using P42.Utils;

namespace VelleVan
{
    public partial class App : Application
    {
        public App()
        {
            Filewrite.Init();
            InitializeComponent();

            MainPage = new MainPageDetail();
            // Hooks homework sync to the refreshes and restores the stored Todoist and Trello
            // connections.
            Synchronizer.Init();
            BindingContext = new AppViewModel();

            OneSignal.Default.Initialize("ONESIGNAL_APP_ID");
            OneSignal.Default.PromptForPushNotificationsWithUserResponse();
        }

        public static IReviewPrompt ReviewPrompt { get; private set; }
        
        /// <summary>
        /// Platform code supplies the review prompt here; ReviewPrompt stays null until this is
        /// called.
        /// </summary>
        public static void Init(IReviewPrompt reviewPromptImpl)
        {
            ReviewPrompt = reviewPromptImpl;
        }

        protected override void OnStart()
        {
            // The string holds one App Center key per platform, separated by semicolons; Analytics
            // and Crashes are the services enabled.
            AppCenter.Start("ios=APPCENTER_IOS_SECRET;android=APPCENTER_ANDROID_SECRET;", typeof(Analytics), typeof(Crashes));
        }

        protected override void OnSleep()
        {
            
        }

        protected override void OnResume()
        {
            MainProgram.AppAppear();
        }
    }
}
