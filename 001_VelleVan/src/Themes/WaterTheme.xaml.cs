/*
 * Resource dictionary whose entries come from its compiled XAML, loaded by InitializeComponent in
 * the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaterTheme : ResourceDictionary
    {
        public WaterTheme()
        {
            InitializeComponent();
        }
    }
}
