/*
 * Resource dictionary whose constructor loads its XAML-declared resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan.Themes
{
    public partial class CyanTheme : ResourceDictionary
    {
        public CyanTheme()
        {
            InitializeComponent();
        }
    }
}
