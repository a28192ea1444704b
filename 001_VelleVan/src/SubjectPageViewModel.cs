/*
 * Builds the data behind a subject page. The constructor finds the subject for a class through
 * MainProgram and copies its tests into a bindable collection. Each test flagged isValue becomes a
 * chart entry scaled to 0–100. With two or more entries it adds a line chart and a bar chart that
 * share the same entries and height; otherwise it hides the score area. RefreshData, subscribed to
 * MainProgram.AssessmentRefresh, keeps the test list current, and GeneralInfoRefresh re-reads the
 * house colour, all through SetProperty so bound views are notified.
 */
namespace VelleVan
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using SkiaSharp;
    using Microcharts;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using VelleVan.Models;
    using Xamarin.Forms.Internals;
    using System.Collections.Generic;

    /// <summary>
    /// Pairs a chart with the height it should be drawn at; both charts built below get the view
    /// model's chartHeight.
    /// </summary>
    public class ChartView
    {
        public double chartHeight { get; set; }

        public Chart chart { get; set; }
    }
    
    public class SubjectPageViewModel : BasePageViewModel, INotifyPropertyChanged
    {
        public LoginPage page;
        public string subjectName { get; set; }
        public string className { get; set; }
        public Xamarin.Forms.CollectionView collectionView;

        private ObservableCollection<Test> _tests = new ObservableCollection<Test>();
        /// <summary>
        /// Filled only in the constructor; RefreshData replaces tests but leaves these charts as
        /// they were built.
        /// </summary>
        private ObservableCollection<ChartView> _charts = new ObservableCollection<ChartView>();
        private double _chartHeight = 128;
        private bool _scoreVisible = true;

        public ObservableCollection<ChartView> charts
        {
            get => _charts;
            set => SetProperty(ref _charts, value);
        }

        public ObservableCollection<Test> tests
        {
            get => _tests;
            set => SetProperty(ref _tests, value);
        }

        public double chartHeight
        {
            get => _chartHeight;
            set => SetProperty(ref _chartHeight, value);
        }

        public bool scoreVisible
        {
            get => _scoreVisible;
            set => SetProperty(ref _scoreVisible, value);
        }

        /// <summary>
        /// Black until the constructor reads the house colour.
        /// </summary>
        private string _primaryHouseColor = "#000000";

        public SubjectPageViewModel(string _className, double _chartHeight)
        {
            className = _className;
            // From here on, every AssessmentRefresh raise re-runs RefreshData for this className.
            MainProgram.AssessmentRefresh += RefreshData;
            Subject subject = MainProgram.GetSubjectByClass(_className);
            subjectName = subject.subjectName;
            chartHeight = _chartHeight;

            // Implement charts

            List<ChartEntry> entries = new List<ChartEntry>();
            tests = new ObservableCollection<Test>(subject.tests);
            
            foreach(Test test in subject.tests)
            {
                if (test.isValue)
                {
                    // scoreProgress is scaled by 100 to match MaxValue 100 on both charts, so 0.75
                    // plots as 75; the empty labels keep text off the chart.
                    entries.Add(new ChartEntry((float)test.scoreProgress * 100)
                    {
                        Color = SKColor.Parse(test.testColor),
                        Label = "",
                        ValueLabel = "",
                    });
                }
            }

            // Reverses in place, so tests A, B, C in subject.tests are plotted C, B, A.
            entries.Reverse();

            // A line needs at least two points, so with zero or one valued test no chart is added
            // and the score area is hidden.
            if (entries.Count >= 2)
            {
                charts.Add(new ChartView() {
                    chart = new LineChart()
                    {
                        MaxValue = 100,
                        Entries = entries,
                        BackgroundColor = SKColors.Transparent,
                        LineSize = 12,
                        LabelTextSize = 32,
                        LabelOrientation = Orientation.Horizontal,
                        ValueLabelOrientation = Orientation.Horizontal
                    },
                    chartHeight = chartHeight
                });

                // Uses the same entries list object as the line chart above.
                charts.Add(new ChartView() {
                    chart = new BarChart()
                    {
                        MaxValue = 100,
                        Entries = entries,
                        BackgroundColor = SKColors.Transparent,
                        LabelTextSize = 32,
                        LabelOrientation = Orientation.Horizontal,
                        ValueLabelOrientation = Orientation.Horizontal
                    },
                    chartHeight = chartHeight
                });
            }
            else
            {
                // Remove the meter entirely
                scoreVisible = false;
            }

            primaryHouseColor = MainProgram.housePrimaryColor().ToHex();

            if(entries.Count < 2)
            {
                scoreVisible = false;
            }
        }

        /// <summary>
        /// Cut a string down to at most count characters
        /// </summary>
        /// <param name="str"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public string truncate(string str, int count)
        {
            // A count below zero makes Substring throw; for example, ("Mathematics", 4) gives
            // "Math", and a string no longer than count comes back unchanged.
            if(str.Length > count)
            {
                return str.Substring(0, count);
            }

            return str;
        }

        /// <summary>
        /// Re-reads the house colour so bindings to primaryHouseColor pick up a change without
        /// rebuilding the page.
        /// </summary>
        public void GeneralInfoRefresh()
        {
            primaryHouseColor = MainProgram.housePrimaryColor().ToHex();
        }

        public string primaryHouseColor
        {
            get => _primaryHouseColor;
            set => SetProperty(ref _primaryHouseColor, value);
        }

        public void RefreshData()
        {
            // Uses the className stored by the constructor; if no subject is found, the previous
            // test list stays in place.
            Subject subject = MainProgram.GetSubjectByClass(className);
            
            if (subject == null)
            {
                return;
            }

            // Assigning a new collection goes through the setter, so the change notification
            // fires; charts and scoreVisible keep their construction-time values.
            tests = new ObservableCollection<Test>(subject.tests);
        }
    }
}
