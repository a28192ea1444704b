/*
 * Notice tile that sets its title and two embedded icons; a tap pushes a new notice page onto the
 * home page's navigation stack.
 */
using System.Reflection;
using Xamarin.Forms;

namespace VelleVan.Modules
{
    public class ModuleNotice : ModuleBase
    {
        public ModuleNotice()
        {
            Title = "Notice";
            var resource = "VelleVan.Images.Home.Notice.png";
            Icon = ImageSource.FromResource(resource, typeof(AccountPageViewModel).GetTypeInfo().Assembly);//for embedded picture
            Icon2 = ImageSource.FromResource("VelleVan.Images.Home.Notice2.png", typeof(AccountPageViewModel).GetTypeInfo().Assembly);
        }
        public override void OnTap()
        {
            base.OnTap();

            NoticePage noticePage = new NoticePage();
            viewModel.homepage.Navigation.PushAsync(noticePage);
        }
    }
}
