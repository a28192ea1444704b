/*
 * Tablet master-detail page for assessments. It creates the view model, links itself as the tablet
 * page and passes the view model to the master pane. Each subject choice replaces Detail with a
 * new SubjectPage.
 */
using VelleVan.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Assessments : MasterDetailPage
    {
        private AssessmentPageViewModel viewModel;

        private double height;

        public Assessments()
        {
            InitializeComponent();
            viewModel = new AssessmentPageViewModel();
            viewModel.tabletPage = this;
            MasterPage.InitializeView(viewModel);
        }

        public void LoadPage(string className, bool Animation = true)
        {
            // Uses the height from the latest OnSizeAllocated call, which stays 0 until the first
            // layout.
            SubjectPage subjectPage = new SubjectPage(className, height);

            Detail = new NavigationPage(subjectPage);
        }

        protected override void OnSizeAllocated(double width, double _height)
        {
            base.OnSizeAllocated(width, _height);
            // Kept so that later LoadPage calls can size new subject pages.
            height = _height;
        }
    }
}
