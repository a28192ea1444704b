/*
 * Resource dictionary whose constructor loads the entries declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan.Themes
{
    public partial class EmptyTheme : ResourceDictionary
    {
        public EmptyTheme()
        {
            InitializeComponent();
        }
    }
}
