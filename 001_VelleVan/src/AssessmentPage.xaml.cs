/*
 * Shows one subject page at a time on the navigation stack, and every load or pop first returns to
 * this root page. Each time the page appears it requests assessments again, but only if more than
 * 30 seconds have passed since the last request.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessmentPage : ContentPage
    {
        SubjectPage currentPage;
        double height;
        DateTime lastRefreshed;
        public AssessmentPage()
        {
            // Starting the timer at construction means an appearance within 30 seconds of creation
            // makes no request.
            lastRefreshed = DateTime.Now;
            InitializeComponent();
            BindingContext = new AssessmentPageViewModel { page = this };
        }
        public async void LoadPage(string className, bool Animation)
        {
            // Clearing the stack first keeps only one SubjectPage above the root.
            await Navigation.PopToRootAsync(false);
            currentPage = new SubjectPage(className, height);
            await Navigation.PushAsync(currentPage, Animation);
        }
        public async void PopSubject()
        {
            await Navigation.PopToRootAsync(false);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Appearing 45 seconds after the last refresh starts a request, while appearing after
            // 20 seconds does not.
            if ((DateTime.Now - lastRefreshed).TotalSeconds > 30) {
                lastRefreshed = DateTime.Now;
                CMS.GetAssessments(2);
            }
        }
    }
}
