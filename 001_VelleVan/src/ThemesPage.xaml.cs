/*
 * Shows the theme page, binding a new view model before initializing it and passing each tapped
 * theme id to it.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ThemesPage : ContentPage
	{
		ThemesPageViewModel viewModel;

		public ThemesPage()
		{
			InitializeComponent();

			viewModel = new ThemesPageViewModel();
			BindingContext = viewModel;

			viewModel.Init();
		}

		private void SelectTheme(object sender, EventArgs e)
		{
			// Throws an invalid cast unless the event is a tap whose parameter is a string.
			string id = (string)((TappedEventArgs)e).Parameter;
			viewModel.SelectTheme(id);
		}
	}
}
