/*
 * Course info page that builds its compiled XAML layout, then binds it to a new view model for
 * each page instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseInfoPage : ContentPage
    {
        public CourseInfoPage()
        {
            InitializeComponent();
			this.BindingContext = new CourseInfoPageViewModel();
        }
    }
}
