/*
 * Shows one subject's page: the constructor sizes a chart from the given height and binds a view
 * model built for the class name. While visible, the view model reloads on each
 * MainProgram.AssessmentRefresh event. Appearing also asks CMS for assessments, at most once per
 * 30 seconds.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    public partial class SubjectPage : ContentPage
    {
        private SubjectPageViewModel viewmodel;

        private DateTime lastRefreshed = DateTime.Now;

        private double chartHeight = 128;

        
        public SubjectPage(string _className, double height)
        {
            // The chart gets a quarter of the height, kept within 150–380. For example, 800 gives
            // 200, 2000 gives 500 cut to 380, and 400 gives 100 raised to 150.
            chartHeight = height / 4;
            if (chartHeight > 380) chartHeight = 380;
            else if (chartHeight < 150) chartHeight = 150;
            InitializeComponent();
            viewmodel = new SubjectPageViewModel(_className, chartHeight);
            BindingContext = viewmodel;
            scroll.ScrollToAsync(scroll.X, -64, false);
            scroll.ScrollToAsync(scroll.X, 0, false);
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Follows assessment refreshes again (once), starting with any it missed while hidden.
            MainProgram.AssessmentRefresh -= viewmodel.RefreshData;
            MainProgram.AssessmentRefresh += viewmodel.RefreshData;
            viewmodel.RefreshData();
            // lastRefreshed starts at construction time, so appearing within 30 seconds of
            // creation skips the fetch.
            if ((DateTime.Now - lastRefreshed).TotalSeconds > 30)
            {
                lastRefreshed = DateTime.Now;
                CMS.GetAssessments(2);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // A hidden or closed subject page no longer keeps its view model reloading.
            MainProgram.AssessmentRefresh -= viewmodel.RefreshData;
        }
    }
}
