/*
 * Resource dictionary that InitializeComponent populates from its companion XAML markup on
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan.Themes
{
    public partial class FireTheme : ResourceDictionary
    {
        public FireTheme()
        {
            InitializeComponent();
        }
    }
}
