/*
 * Fetches a report list when constructed and exposes it, with a hex colour string, for data
 * binding. Tapping an item runs a command that looks up that report's title by its reference and
 * pushes a report page for it.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using VelleVan.Models;

namespace VelleVan
{
    public class ReportsPageViewModel : LoadingPageViewModel

    {
        public ReportsPage Page;
        public ICommand TapCommand { get; private set; }
        private ObservableCollection<Report> _reports = new ObservableCollection<Report>();
        private string _primaryHouseColor = "#000000";

        public ReportsPageViewModel(ReportsPage page)
        {
            Page = page;
            // The selectReport getter builds a new Command on each read, so it is read once here
            // and kept.
            TapCommand = selectReport;
            primaryHouseColor = MainProgram.housePrimaryColor().ToHex();
            GetData();
        }

        /// <summary>
        /// Loading starts from the constructor without awaiting, and completeLoading runs only
        /// after the list has arrived.
        /// </summary>
        private async void GetData()
        {

            var reportsList = await CMS.GetReportList(3);
            // A new collection is assigned, so SetProperty can notify the bindings.
            reports = new ObservableCollection<Report>(reportsList);
            completeLoading();

        }

        //Binding

        public ObservableCollection<Report> reports
        {
            get => _reports;
            set => SetProperty(ref _reports, value);
        }

        public string primaryHouseColor
        {
            get => _primaryHouseColor;
            set => SetProperty(ref _primaryHouseColor, value);

        }

        public Command selectReport
        {
            get
            {
                return new Command((val) =>
                {


                    // This title is kept if no report's Ref matches the tapped value.
                    string _title = "Report";

                    foreach (var report in reports)
                    {
                        // The tapped value is compared as a string, and the first match wins.
                        if (report.Ref == val.ToString())
                        {
                            _title = report.Title;
                            break;
                        }
                    }

                    ReportPage reportPage = new ReportPage(val.ToString(),_title);
                    Page.Navigation.PushAsync(reportPage, true);

                });

            }

        }

    }


}
