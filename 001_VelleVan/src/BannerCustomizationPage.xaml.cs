/*
 * Binds the page to a view model built with the page itself; a tap applies the tapped banner
 * through ThemeManager, then refreshes the view model's banner list.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BannerCustomizationPage : ContentPage
	{
		BannerCustomizationViewModel vm;

		public BannerCustomizationPage()
		{
			InitializeComponent();
			vm = new BannerCustomizationViewModel(this);
			this.BindingContext = vm;
		}

		async void SelectBanner(object sender, System.EventArgs e)
		{
			var bannerId = (string)((TappedEventArgs)e).Parameter;
			// First throws if no banner has the tapped id.
			await ThemeManager.SetBanner(vm.Banners.First(x => x.id == bannerId));
			vm.UpdateBanners();
		}
	}
}
