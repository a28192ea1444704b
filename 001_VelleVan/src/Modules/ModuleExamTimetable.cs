/*
 * Exam tile with a title, a subtitle and two embedded icons; a tap pushes a new exam timetable
 * page onto the home page's navigation stack.
 */
using System.Reflection;
using Xamarin.Forms;

namespace VelleVan.Modules
{
    public class ModuleExamTimetable : ModuleBase
    {
        public ModuleExamTimetable()
        {
            Title = "Exams";
            Subtitle = "Timetable";
            var resource = "VelleVan.Images.Home.ExamTimetable.png";
            Icon = ImageSource.FromResource(resource, typeof(AccountPageViewModel).GetTypeInfo().Assembly);//for embedded picture
            Icon2 = ImageSource.FromResource("VelleVan.Images.Home.ExamTimetable2.png", typeof(AccountPageViewModel).GetTypeInfo().Assembly);
        }

        public override void OnTap()
        {
            base.OnTap();

            ExamTimetablePage examTimetablePage = new ExamTimetablePage();
            // viewModel must be assigned before a tap; each tap creates a new page instance.
            viewModel.homepage.Navigation.PushAsync(examTimetablePage);
        }
    }
}
