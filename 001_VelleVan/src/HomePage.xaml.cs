using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelleVan {
	public partial class HomePage : ContentPage {
		HomePageViewModel viewModel;

		public HomePage() {
			InitializeComponent();

			viewModel = new HomePageViewModel(this);
			BindingContext = viewModel;
		}

		DateTime lastAppeared = DateTime.MinValue;
		bool first = true;
		protected override void OnAppearing() {
			// Within a minute of the last refresh this returns before base.OnAppearing, so the
			// greeting and theme are not refreshed.
			if ((DateTime.Now - lastAppeared).TotalMinutes <= 1) {
				return;
			} else {
				lastAppeared = DateTime.Now;
			}

			base.OnAppearing();
			viewModel.UpdateGreetingMessage();
			if (first && Preferences.Get("EnableSurprises", true)) first = false;
			MainProgram.RefreshTheme();
		}

		public async void SetBanner(Color primary, Color secondary) {
			// The banner colours may be set from a background thread, so the view changes are
			// marshalled to the main thread.
			await MainThread.InvokeOnMainThreadAsync(() => {
				primaryBanner.Color = primary;
				secondaryBanner.Color = secondary;
				bannerShadow.Color = primary;
			});
		}

		double prevWidth, prevHeight;

		protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);

			// Layout passes often repeat the same size; skipping them avoids resetting every
			// WidthRequest and HeightRequest.
			if (prevWidth == width && prevHeight == height) return;

			prevHeight = height;
			prevWidth = width;

			double newHeight;
			if (width > 700) {
				RootStack.Orientation = StackOrientation.Horizontal;
				MainStack.WidthRequest = width / 2;
				SecStack.WidthRequest = width / 2;
				newHeight = width / 2;
			} else {
				RootStack.Orientation = StackOrientation.Vertical;
				MainStack.WidthRequest = width;
				SecStack.WidthRequest = width;
				newHeight = width;
			}

			Cover.HeightRequest = (newHeight - 36) * 0.5;
			// Width cancels out, so this is always (int)(390 / 95) = 4. For example, width 390
			// gives newHeight 390, toolHeight (390 - 36) / 4 = 88.5 and IconSize 88.5 - 64 * 88.5
			// / 92 ≈ 26.9.
			int numTools = (int) (width / 95 / (width / 390));
			double spacing = 0;
			double toolHeight = (newHeight - 36) / numTools - (spacing * (numTools * 2)) / (numTools * 2 - 2) / 2;

			viewModel.ToolHeight = toolHeight;
			viewModel.IconSize = toolHeight - 64 * (toolHeight / 92);
        }

		async void Banner(object sender, EventArgs e) {
			await Navigation.PushAsync(new AccountPage());
		}

		public async void Pop() {
			await Navigation.PopToRootAsync();
		}
    }
}
