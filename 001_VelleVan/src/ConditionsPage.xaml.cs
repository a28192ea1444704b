/*
 * Code-behind for a page that only loads its compiled XAML and sets no binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConditionsPage : ContentPage
    {
        public ConditionsPage()
        {
            InitializeComponent();
        }
    }
}
