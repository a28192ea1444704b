/*
 * Bulletin tile that sets its title and two embedded icons; a tap pushes a new bulletin page onto
 * the home page's navigation stack.
 */
using System.Reflection;
using Xamarin.Forms;

namespace VelleVan.Modules
{
    public class ModuleBulletin : ModuleBase
    {
        public ModuleBulletin()
        {
            Title = "Bulletin";
            var resource = "VelleVan.Images.Home.Bulletin.png";
            Icon = ImageSource.FromResource(resource, typeof(AccountPageViewModel).GetTypeInfo().Assembly);//for embedded picture
            Icon2 = ImageSource.FromResource("VelleVan.Images.Home.Bulletin2.png", typeof(AccountPageViewModel).GetTypeInfo().Assembly);
        }

        public override void OnTap()
        {
            base.OnTap();

            BulletinPage bulletinPage = new BulletinPage();
            // Each tap creates a new page instance, and the push is not awaited.
            viewModel.homepage.Navigation.PushAsync(bulletinPage);
        }
    }
}
