/*
 * Shows a five-frame weekday picker bound to a view model, which is also stored on MainProgram,
 * and highlights today's weekday on load. Taps pass the day index to the view model.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TimetablePage : ContentPage {
		public TimetablePageBaseViewModel viewModel;
		public List<Frame> frames = new List<Frame>();

		public TimetablePage() {
			viewModel = new TimetablePageViewModel(this);
			MainProgram.timetablePage = viewModel;
			InitializeComponent();
			BindingContext = viewModel;
			Init();
		}

		private void Init() {
			NavigationPage.SetHasNavigationBar(this, false);
			for (int i = 0; i < 5; i++) {
				// Assumes daySelection's first five children are Frames.
				frames.Add((Frame)daySelection.Children[i]);
			}
			int frameIndex = (int)DateTime.Now.DayOfWeek;
			// Sunday (0) and Saturday (6) fall back to Monday.
			if (frameIndex == 0 || frameIndex == 6) {
				frameIndex = 1;
			}
			// Shifts Monday to index 0, e.g. Wednesday 3 becomes 2.
			frameIndex -= 1;
			SelectDayUI(frameIndex);
		}

		protected override void OnAppearing() {
			base.OnAppearing();
		}

		protected override void OnSizeAllocated(double width, double height) {
			base.OnSizeAllocated(width, height);
		}

		private void DaySelected(object sender, EventArgs e) {
			int index = (int)((TappedEventArgs)e).Parameter;
			viewModel.SelectDay(index);
		}

		public void SelectDayUI(int index) {
			// Resetting every frame first leaves only one Selected.
			foreach (Frame frame in frames) {
				VisualStateManager.GoToState(frame, "Unselected");
			}
			VisualStateManager.GoToState(frames[index], "Selected");
		}
	}
}
