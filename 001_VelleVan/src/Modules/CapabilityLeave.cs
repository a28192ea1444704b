/*
 * Home-screen leave tile with two embedded images; a tap opens the mail leave page modally,
 * wrapped in its own NavigationPage.
 */
using System.Reflection;
using Xamarin.Forms;

namespace VelleVan.Modules
{
    public class CapabilityLeave : ModuleBase
    {
        public CapabilityLeave()
        {
            Title = "CMS Leave";
            var resource = "VelleVan.Images.Home.Leave.png";
            // Images are looked up as embedded resources in the assembly that contains
            // AccountPageViewModel.
            Icon = ImageSource.FromResource(resource, typeof(AccountPageViewModel).GetTypeInfo().Assembly);//for embedded picture
            Icon2 = ImageSource.FromResource("VelleVan.Images.Home.Leave2.png", typeof(AccountPageViewModel).GetTypeInfo().Assembly);
        }

        public override void OnTap()
        {
            base.OnTap();

            MailLeave leavepage = new MailLeave();
            viewModel.homepage.Navigation.PushModalAsync(new NavigationPage(leavepage));
        }
    }
}
