/*
 * Attendance tile that sets its title and two embedded icons; a tap pushes a new attendance page
 * onto the home page's navigation stack.
 */
using System.Reflection;
using Xamarin.Forms;

namespace VelleVan.Modules
{
    public class ModuleAttendance : ModuleBase
    {
        public ModuleAttendance()
        {
            Title = "Attendance";
            var resource = "VelleVan.Images.Home.Attendance.png";
            Icon = ImageSource.FromResource(resource, typeof(AccountPageViewModel).GetTypeInfo().Assembly);//for embedded picture
            Icon2 = ImageSource.FromResource("VelleVan.Images.Home.Attendance2.png", typeof(AccountPageViewModel).GetTypeInfo().Assembly);
        }
        public override void OnTap()
        {
            base.OnTap();

            AttendancePage attendance = new AttendancePage();
            // The push is not awaited, so OnTap returns before the page appears.
            viewModel.homepage.Navigation.PushAsync(attendance);
        }
    }
}
