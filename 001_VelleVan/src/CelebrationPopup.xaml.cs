using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CelebrationPopup : PopupPage
    {
        public CelebrationPopup()
        {
            InitializeComponent();
            // Not awaited, so the constructor returns at once and the popup removes itself three
            // seconds after creation, if it is still shown then.
            Close();
        }

        private async void Close()
        {
            await Task.Delay(3000);
            if (PopupNavigation.Instance.PopupStack.Contains(this))
                await Navigation.RemovePopupPageAsync(this);
        }
    }
}
