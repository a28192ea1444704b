/*
 * Course tile with a two-part label, title plus subtitle, and two embedded icons; a tap pushes a
 * new course information page.
 */
using System.Reflection;
using Xamarin.Forms;

namespace VelleVan.Modules
{
    public class ModuleCourseInfo : ModuleBase
    {
        public ModuleCourseInfo()
        {
            Title = "Course";
            Subtitle = "Info";
            var resource = "VelleVan.Images.Home.Course.png";
            Icon = ImageSource.FromResource(resource, typeof(AccountPageViewModel).GetTypeInfo().Assembly);//for embedded picture
            Icon2 = ImageSource.FromResource("VelleVan.Images.Home.Course2.png", typeof(AccountPageViewModel).GetTypeInfo().Assembly);
        }

        public override void OnTap()
        {
            base.OnTap();

            CourseInfoPage courseInfoPage = new CourseInfoPage();
            // Each tap creates a new page instance and pushes it without awaiting.
            viewModel.homepage.Navigation.PushAsync(courseInfoPage);
        }
    }
}
