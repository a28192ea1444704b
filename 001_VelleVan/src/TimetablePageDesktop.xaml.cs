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
        public TimetablePageDesktop()
        {
            InitializeComponent();
            // Two separate instances: the one stored in MainProgram.timetablePage is not this
            // page's BindingContext.
            MainProgram.timetablePage = new TimetablePageDesktopViewModel();
            BindingContext = new TimetablePageDesktopViewModel();
        }
    }
}
