/*
 * Builds the desktop timetable page from XAML and binds it to a new view model shared through a
 * static field.
 */
using System.Timers;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    public partial class TimetablePageDesktop : ContentPage
    {
        /// <summary>
        /// Each construction overwrites MainProgram.timetablePage, leaving the newest page's view
        /// model there.
        /// </summary>
        public TimetablePageDesktop()
        {
            InitializeComponent();
            // The instance stored in MainProgram.timetablePage is this page's BindingContext.
            MainProgram.timetablePage = new TimetablePageDesktopViewModel();
            BindingContext = MainProgram.timetablePage;
        }
    }
}
