/*
 * Report tile that sets its title and two embedded icons; a tap pushes a new reports page onto the
 * home page's navigation stack.
 */
using System.Reflection;
using Xamarin.Forms;

namespace VelleVan.Modules
{
    public class ModuleReport : ModuleBase
    {
        public ModuleReport()
        {
            Title = "Report";
            var resource = "VelleVan.Images.Home.Report.png";
            Icon = ImageSource.FromResource(resource, typeof(AccountPageViewModel).GetTypeInfo().Assembly);//for embedded picture
            Icon2 = ImageSource.FromResource("VelleVan.Images.Home.Report2.png", typeof(AccountPageViewModel).GetTypeInfo().Assembly);
        }

        public override void OnTap()
        {
            base.OnTap();

            ReportsPage page = new ReportsPage();
            viewModel.homepage.Navigation.PushAsync(page);
        }
    }
}
