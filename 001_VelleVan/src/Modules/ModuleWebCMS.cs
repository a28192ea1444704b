/*
 * Web CMS tile whose single icon is loaded through Forms9Patch's resource loader, leaving Icon2
 * unset; a tap pushes a new web CMS page.
 */
using System.Reflection;
using Xamarin.Forms;

namespace VelleVan.Modules
{
    public class ModuleWebCMS : ModuleBase
    {
        public ModuleWebCMS()
        {
            Title = "Web CMS";
            var resource = "VelleVan.Images.Home.WebCMS.png";
            Icon = Forms9Patch.ImageSource.FromResource(resource, typeof(AccountPageViewModel).GetTypeInfo().Assembly);//for embedded picture
        }

        public override void OnTap()
        {
            base.OnTap();

            WebCmsPage webCmsPage = new WebCmsPage();
            viewModel.homepage.Navigation.PushAsync(webCmsPage);
        }
    }
}
