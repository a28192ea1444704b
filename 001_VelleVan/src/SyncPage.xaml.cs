using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlFilePath("SyncPage.xaml")]
    public partial class SyncPage : ContentPage
    {
        /// <summary>
        /// Chooser page whose three tap handlers each open one sync page.
        /// </summary>
        public SyncPage()
        {
            InitializeComponent();
            BindingContext = new SyncTodoistPageViewModel();
        }

        /// <summary>
        /// Event handlers must return void, so awaiting inside async void; each tap builds a fresh
        /// page pushed onto the navigation stack, and Back returns here.
        /// </summary>
        async void Todoist(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new SyncTodoistPage());


        }
        async void Trello(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new SyncTrelloPage());


        }
        async void Reminder(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new SyncRemindersPage());


        }
    }
}
