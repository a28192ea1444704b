/*
 * ECA tile with a single embedded icon, leaving Icon2 unset; a tap pushes a new ECA attendance
 * page onto the home navigation stack.
 */
using System.Reflection;
using Xamarin.Forms;

namespace VelleVan.Modules
{
    public class ModuleEcaAttendance : ModuleBase
    {
        public ModuleEcaAttendance()
        {
            Title = "ECA";
            var resource = "VelleVan.Images.Home.ECA.png";
            Icon = ImageSource.FromResource(resource, typeof(AccountPageViewModel).GetTypeInfo().Assembly);//for embedded picture
        }
        public override void OnTap()
        {
            base.OnTap();

            ECAAttendancePage attendance = new ECAAttendancePage();
            viewModel.homepage.Navigation.PushAsync(attendance);
        }
    }
}
