/*
 * Modal sign-in page that binds to a LoginPageViewModel holding this page, through which it can
 * call Pop to dismiss itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            BindingContext = new LoginPageViewModel(this);
        }

        /// <summary>
        /// Closes this modal page once signed in.
        /// </summary>
        public async void Pop()
        {
            await Navigation.PopModalAsync();
        }
    }
}
