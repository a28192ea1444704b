/*
 * Activity tile that sets its title and two embedded icons; a tap pushes a new activity page onto
 * the home page's navigation stack.
 */
using System.Reflection;
using Xamarin.Forms;

namespace VelleVan.Modules
{
    public class ModuleActivity : ModuleBase
    {
        public ModuleActivity()
        {
            Title = "Activity";
            var resource = "VelleVan.Images.Home.Activity.png";
            Icon = ImageSource.FromResource(resource, typeof(AccountPageViewModel).GetTypeInfo().Assembly);//for embedded picture
            Icon2 = ImageSource.FromResource("VelleVan.Images.Home.Activity2.png", typeof(AccountPageViewModel).GetTypeInfo().Assembly);
        }
        public override void OnTap()
        {
            base.OnTap();

            ActivityPage activitypage = new ActivityPage();
            // viewModel must be assigned before a tap, because navigation goes through its home
            // page.
            viewModel.homepage.Navigation.PushAsync(activitypage);
        }
    }
}
