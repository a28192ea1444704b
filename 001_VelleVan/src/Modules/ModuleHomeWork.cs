/*
 * Homework tile with a title only and no icons; a tap pushes a new homework page onto the home
 * navigation.
 */
using Xamarin.Forms;

namespace VelleVan.Modules
{
    public class ModuleHomeWork : ModuleBase
    {
        public ModuleHomeWork()
        {
            Title = "Homework";
        }

        public override void OnTap()
        {
            base.OnTap();

            HomeworkPage page = new HomeworkPage();
            viewModel.homepage.Navigation.PushAsync(page);
        }
    }
}
