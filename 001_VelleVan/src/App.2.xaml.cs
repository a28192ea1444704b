using Xamarin.Forms;

namespace VelleVan
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }
    }
}
