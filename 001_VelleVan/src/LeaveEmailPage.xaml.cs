/*
 * Sends a leave request built from the chosen date, duration and signed-in profile, then shows the
 * returned result as a notification.
 */
using System;
using System.Collections.Generic;
using VelleVan.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeaveEmailPage : ContentPage
    {
        public LeaveEmailPage()
        {
            InitializeComponent();
            // Items equal their indices, so SelectedIndex in Send matches the shown value.
            Duration.ItemsSource = new List<int> { 0, 1, 2 };
            Duration.SelectedIndex = 0;
        }
        async void Send(object sender, EventArgs e)
        {
            LeaveEmail leave = new LeaveEmail();
            leave.day = Date.Date;
            leave.duration = Duration.SelectedIndex;
            leave.sid = "s" + MainProgram.Profile.Number;
            leave.name = MainProgram.Profile.Name;
            // Takes the text before the first space; with no space, the whole name.
            leave.sirname = MainProgram.Profile.FullName.Split(' ')[0];
            // The button stays hidden until the await ends, blocking a second send mid-request.
            SendButton.IsVisible = false;
            loadingStatus.IsVisible = true;
            var error = await HttpManager.SendLeaveEmail(leave);
            MainProgram.mainPage.Notification(error);
            SendButton.IsVisible = true;
            loadingStatus.IsVisible = false;
        }

    }
}
