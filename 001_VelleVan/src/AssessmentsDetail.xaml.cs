/*
 * Detail page whose content comes entirely from its XAML, loaded in the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessmentsDetail : ContentPage
    {
        public AssessmentsDetail()
        {
            InitializeComponent();
        }
    }
}
