/*
 * Fetches a report from the CMS when the view model is constructed, then exposes either its parsed
 * records or, if it cannot be parsed, a web view source for the same report.
 */
using System.Collections.ObjectModel;
using VelleVan.Models;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace VelleVan
{
    public class ReportPageViewModel : LoadingPageViewModel
    {
        public ReportPageViewModel(string href)
        {
            GetData(href);
        }
        
        /// <summary>
        /// Runs without being awaited from the constructor, so bound properties change later, each
        /// through SetProperty.
        /// </summary>
        private async void GetData(string href)
        {
            var report = await CMS.GetReport(href, 3);
            if (report.CanParse)
            {
                reports = new ObservableCollection<ReportRecord>(report.Records);
                completeLoading();
            }
            else
            {
                // The fallback page address is CMS.site with href appended, and the state is set
                // directly to Success instead of calling completeLoading.
                webSource = new UrlWebViewSource
                {
                    Url = CMS.site+href
                };
                customState(LayoutState.Success);
            }
        }
        WebViewSource _webSource = new HtmlWebViewSource();
        public WebViewSource webSource
        {
            get => _webSource;
            set => SetProperty(ref _webSource, value);
        }
        ObservableCollection<ReportRecord> _reports = new ObservableCollection<ReportRecord>();
        public ObservableCollection<ReportRecord> reports
        {
            get => _reports;
            set => SetProperty(ref _reports, value);
        }
    }
}
