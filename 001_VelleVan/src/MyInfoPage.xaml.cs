using Lottie.Forms;
using Newtonsoft.Json;
using Plugin.Calendar.Models;
using VelleVan.Model;
using Todoist.Net.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    public partial class MyInfoPage : ContentPage
    {

        public MyInfoPage()
        {
            InitializeComponent();
            // Set after InitializeComponent so XAML bindings resolve against the MyInfoViewModel
            // instance.
            BindingContext = new MyInfoViewModel();
        }
    }


}
