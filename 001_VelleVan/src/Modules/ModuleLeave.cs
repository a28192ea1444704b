/*
 * Leave tile that uses the same image resources as the mail leave tile, but a tap pushes a leave
 * page onto the existing stack rather than opening it modally.
 */
using System.Reflection;
using Xamarin.Forms;

namespace VelleVan.Modules
{
    public class ModuleLeave : ModuleBase
    {
        public ModuleLeave()
        {
            Title = "Leave";
            var resource = "VelleVan.Images.Home.Leave.png";
            Icon = ImageSource.FromResource(resource, typeof(AccountPageViewModel).GetTypeInfo().Assembly);//for embedded picture
            Icon2 = ImageSource.FromResource("VelleVan.Images.Home.Leave2.png", typeof(AccountPageViewModel).GetTypeInfo().Assembly);
        }

        public override void OnTap()
        {
            base.OnTap();

            LeavePage leavepage = new LeavePage();
            viewModel.homepage.Navigation.PushAsync(leavepage);
        }
    }
}
