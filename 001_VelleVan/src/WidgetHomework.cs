/*
 * Widget that summarises the homework MainProgram lists for today, showing the first entry and
 * scoring relevancy from that entry's date plus the number listed. The constructor subscribes to
 * MainProgram.HomeworkRefresh, so each raise of that event recomputes the fields and then asks
 * Homepage to re-rank. LoadCache and Refresh call the same synchronous UpdateData. When nothing is
 * listed, it labels the total in MainProgram.Homeworks as overdue.
 */
using VelleVan.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelleVan
{
    public class WidgetHomework : WidgetBase
    {
        public WidgetHomework()
        {
            // Each instance stays subscribed; the handler both updates the fields and triggers a
            // homepage relevancy pass.
            MainProgram.HomeworkRefresh += RefreshData;

            WidgetName = "Homework";

            Visible = true;
        }

        public override async Task LoadCache()
        {
            
            // UpdateData reads in-memory data from MainProgram synchronously, so nothing here is
            // awaited.
            UpdateData();
        }

        public void RefreshData()
        {
            UpdateData();
            // Called after UpdateData so the homepage works with the freshly computed Relevancy.
            Homepage.RefreshRelevancy();
        }

        public void UpdateData()
        {
            refreshed = true;

            List<Homework> homeworksToday = MainProgram.HomeworkOnDay(DateTime.Now);

            if (homeworksToday.Count > 0)
            {
                //Get the most relevant homework
                Homework mostRelevantHomework = homeworksToday[0];

                Title = mostRelevantHomework.course;
                Context = mostRelevantHomework.desc;
                Subcontext = mostRelevantHomework.due;
                Footer = string.Format("{0} {1}", homeworksToday.Count, mostRelevantHomework.dueDay(DateTime.Now));

                // The subtraction runs today minus the homework date, so a date after today gives
                // a negative value, which lands in the <= 3 tier. A homework dated yesterday at
                // 15:00 is only 9 hours before today's midnight, giving 0 and relevancy 12.
                int dayBetween = (DateTime.Now.Date - mostRelevantHomework.parsedDatetime).Days;

                if (dayBetween == 0)
                {
                    Relevancy = 12;
                }
                else if (dayBetween <= 3)
                {
                    Relevancy = 6;
                }
                else if (dayBetween <= 7)
                {
                    Relevancy = 3;
                }
                else
                {
                    Relevancy = 2;
                }

                // The number listed is added on top; three items with the first scoring 12 give
                // 15.
                Relevancy += homeworksToday.Count;
            }
            else
            {
                Title = "";
                Subcontext = "";
                Context = "All homework completed or overdue";
                Relevancy = 0;

                // Homeworks may be null; otherwise the footer reports its whole homeworks count as
                // overdue.
                if (MainProgram.Homeworks != null && MainProgram.Homeworks.homeworks.Count > 0)
                {
                    Footer = string.Format("{0} Overdue", MainProgram.Homeworks.homeworks.Count);
                }
                else
                {
                    Footer = "None";
                }
            }
        }

        public override void OnTap()
        {
            base.OnTap();
            // Switches to the third child page, so mainPage must have at least three children.
            MainProgram.mainPage.CurrentPage = MainProgram.mainPage.Children[2];
        }

        public override async Task Refresh()
        {
            try
            {
                await base.Refresh();
                // No fetch happens here; the data is recomputed from MainProgram's current
                // homework after the base refresh.
                UpdateData();
            }
            catch (Exception e) { Diagnostics.ReportError(e); }
        }
    }
}
