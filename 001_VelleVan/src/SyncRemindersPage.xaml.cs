/*
 * Xamarin.Forms page code-behind that binds a fresh SyncRemindersViewModel and starts reminder
 * synchronization via Synchronizer.RemindersConnect when Connect fires.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncRemindersPage : ContentPage
    {
        public SyncRemindersPage()
        {
            InitializeComponent();
            BindingContext = new SyncRemindersViewModel();
        }

        /// <summary>
        /// async void matches the event handler signature, so no caller can await it or catch its
        /// exceptions.
        /// </summary>
        async void Connect(object sender, EventArgs e)
        {
            await Synchronizer.RemindersConnect();
        }
    }
}
