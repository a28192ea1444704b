/*
 * Page that creates and binds its own view model, then hands Login events to that view model.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SyncTodoistPage : ContentPage
	{
		SyncTodoistPageViewModel viewmodel;
		public SyncTodoistPage()
		{
			InitializeComponent();

			viewmodel = new SyncTodoistPageViewModel();
			BindingContext = viewmodel;
		}

		void Login(object sender, EventArgs e)
        {
			// The handler ignores its sender and event arguments and leaves the login work to the
			// view model.
			viewmodel.AttemptLogin();
        }
	}
}
