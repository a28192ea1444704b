using VelleVan.Models;
using System;
using System.Threading.Tasks;

namespace VelleVan
{
    /// <summary>
    /// Shows the latest assessment; a tap opens its subject on the Assessments tab.
    /// </summary>
    public class WidgetAssessment : WidgetBase
    {
        private Test latestTest;

        public WidgetAssessment()
        {
            // Subscribes for the widget's lifetime, so each AssessmentRefresh updates this card
            // and re-ranks the home page.
            MainProgram.AssessmentRefresh += RefreshData;

            WidgetName = "Assessment";
        }

        public override async Task LoadCache()
        {
            UpdateData();
        }

        public void RefreshData()
        {
            UpdateData();
            Homepage.RefreshRelevancy();
        }

        public void UpdateData()
        {
            refreshed = true;
            latestTest = MainProgram.MostRecentTest();
            Homepage.recentTest = latestTest;

            if (latestTest == null)
            {
                Title = "No Assessment";
                Context = "";
                Subcontext = "";
                Footer = "None";
                Relevancy = 0;
                Visible = false;
                return;
            }

            Title = latestTest.subject;
            Context = latestTest.name;
            Subcontext = latestTest.ScoreText;
            Footer = latestTest.date;

            // Counts days since the assessment, so one from today ranks highest.
            int dayBetween = DateTime.TryParse(latestTest.date, out DateTime date) ? (DateTime.Now.Date - date.Date).Days : int.MaxValue;
            if (dayBetween <= 1)
            {
                Relevancy = 10;
            }
            else if (dayBetween <= 7)
            {
                Relevancy = 5;
            }
            else
            {
                Relevancy = 1;
            }

            Visible = true;
        }

        public override async Task Refresh()
        {
            try
            {
                await base.Refresh();
                UpdateData();
            }
            catch (Exception e) { Diagnostics.ReportError(e); }
        }

        public override void OnTap()
        {
            base.OnTap();

            // Tapping before any assessment is loaded does nothing.
            if (latestTest != null)
            {
                Homepage.GoToAssessment();
            }
        }
    }
}
