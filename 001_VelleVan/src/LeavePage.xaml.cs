/*
 * Page code-behind that loads its compiled XAML layout and binds it to a fresh view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeavePage : ContentPage
    {
        public LeavePage()
        {
            InitializeComponent();
            // Each page instance gets its own view model, which bindings in the loaded layout
            // inherit.
            BindingContext = new LeavePageViewModel();
        }
    }
}
