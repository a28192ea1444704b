/*
 * Builds one view model per page and binds it, then forwards board picker changes to it. The
 * authorization modal receives that same view model instance, and the page exposes the list
 * picker's selection to it.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncTrelloPage : ContentPage
    {
        private SyncTrelloPageViewModel viewmodel;
        public SyncTrelloPage()
        {
            InitializeComponent();

            // Passing the page lets the view model read back the list picker's selection through
            // GetListPickerValue.
            viewmodel = new SyncTrelloPageViewModel(this);
            BindingContext = viewmodel;
            boardpicker.SelectedIndexChanged += viewmodel.OnPickerChangeValue;
        }
        private async void Login(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new SyncTrelloAuthorizationPage(viewmodel));
        }

        public int GetListPickerValue()
        {
            // Picker reports -1 when no list is selected.
            return listpicker.SelectedIndex;
        }

        private void SetSync(object sender, EventArgs e)
        {
            viewmodel.SetSync();
        }
    }
}
