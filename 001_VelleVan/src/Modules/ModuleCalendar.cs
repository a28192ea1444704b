/*
 * Calendar tile with a single embedded icon, leaving Icon2 unset; a tap pushes a new calendar page
 * onto the home page's navigation stack.
 */
using System.Reflection;
using Xamarin.Forms;

namespace VelleVan.Modules
{
    public class ModuleCalendar : ModuleBase
    {
        public ModuleCalendar()
        {
            Title = "Calendar";
            var resource = "VelleVan.Images.Home.Calendar.png";
            Icon = ImageSource.FromResource(resource, typeof(AccountPageViewModel).GetTypeInfo().Assembly);//for embedded picture
        }
        public override void OnTap()
        {
            base.OnTap();

            CalendarPage calendarPage = new CalendarPage();
            viewModel.homepage.Navigation.PushAsync(calendarPage);
        }
    }
}
