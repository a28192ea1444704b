/*
 * Resource dictionary that loads its XAML-declared resources during construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan.Themes
{
    public partial class LeonTheme : ResourceDictionary
    {
        public LeonTheme()
        {
            InitializeComponent();
        }
    }
}
