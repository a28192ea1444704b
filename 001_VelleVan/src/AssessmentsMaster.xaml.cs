/*
 * Content page with compiled XAML that builds its controls on construction and gets its view model
 * later.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessmentsMaster : ContentPage
    {
        public AssessmentsMaster()
        {
            InitializeComponent();
        }

        public void InitializeView(AssessmentPageViewModel viewModel)
        {
            // The page's XAML bindings resolve against this view model once it is set.
            this.BindingContext = viewModel;
        }
    }
}
