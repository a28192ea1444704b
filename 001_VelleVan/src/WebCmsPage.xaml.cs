using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    /// <summary>
    /// The school portal's own pages, opened at the signed-in student's home.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebCmsPage : ContentPage
    {
        public WebCmsPage()
        {
            InitializeComponent();
            Initialize();
        }

        public async void Initialize()
        {
            // Cookies are set before Source so the first request carries the saved session.
            CmsWebView.Cookies = await Filewrite.LoadHTTPClient();
            CmsWebView.Source = CMS.site + "/user/" + CMS.userID + "/";
        }
    }
}
