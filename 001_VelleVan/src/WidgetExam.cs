/*
 * Widget that shows the soonest exam still ahead and ranks itself by how near that exam is.
 * LoadCache passes the timetable cached under the "ExamTimetable" key to UpdateData. Refresh
 * fetches a fresh timetable from CMS and passes it to the same method, so both paths set the same
 * display fields and Relevancy. UpdateData also sets hasExam, which OnTap reads to decide whether
 * to open the exam timetable.
 */
using VelleVan.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelleVan
{
    public class WidgetExam : WidgetBase
    {
        private bool hasExam = false;

        public WidgetExam()
        {
            WidgetName = "Exams";
        }

        public override async Task LoadCache()
        {
            try
            {
                // Any exception from reading, deserializing or updating is discarded without a
                // report, unlike in Refresh.
                string cmsresult = await Filewrite.loadDataByKey("ExamTimetable", "");
                List<Exam> examTimetable = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Exam>>(cmsresult);
                await UpdateData(examTimetable);
            }
            catch (Exception) { }
        }

        public async Task UpdateData(List<Exam> examTimetable)
        {
            refreshed = true;
            Exam nextExam = null;

            if (examTimetable.Count > 0)
            {
                //If no exams remaining in the list, display a blank screen
                nextExam = examTimetable.Where(x => x.parsedDatetime >= DateTime.Now).OrderBy(x => x.parsedDatetime).FirstOrDefault();
            }

            // nextExam is null both for an empty list and when every exam is earlier than the
            // current moment, so an exam that began minutes ago no longer counts; the widget then
            // hides itself with zero relevancy.
            if (nextExam == null)
            {
                Title = "No Exams";
                Context = "No Upcoming Exams";
                Subcontext = "";
                Footer = "None";
                Relevancy = 0;
                hasExam = false;
                Visible = false;
                return;
            }

            Visible = true;
            hasExam = true;

            Title = nextExam.Subject;
            Subcontext = nextExam.Time;
            Context = nextExam.Room + "\n" + nextExam.SeatNo;
            Footer = nextExam.daysRemainingFrom(DateTime.Now);

            // Counts whole days from today's midnight to the exam time. An exam tomorrow at 09:00
            // gives 1 day 9 hours, so 1 and relevancy 16. One later today gives 0 and 20, one in 7
            // days gives 8, and one beyond 12 days gives 5.
            int dayBetween = (nextExam.parsedDatetime - DateTime.Now.Date).Days;
            if (dayBetween < 0)
            {
                Relevancy = 0;
            }
            else if (dayBetween == 0)
            {
                Relevancy = 20;
            }
            else if (dayBetween <= 5)
            {
                Relevancy = 16;
            }
            else if (dayBetween <= 12)
            {
                Relevancy = 8;
            }
            else
            {
                Relevancy = 5;
            }
        }

        public override void OnTap()
        {
            base.OnTap();

            // hasExam is false after UpdateData finds no exam, so tapping an empty widget runs
            // only the base behaviour.
            if (hasExam)
            {
                MainProgram.homepageViewModel.GoToExamTimetable();
            }
        }

        public override async Task Refresh()
        {
            try
            {
                await base.Refresh();
                // The base refresh runs before the fetch, and errors from either step are reported
                // through Diagnostics.
                List<Exam> examTimetable = await CMS.GetExamTimetable();
                await UpdateData(examTimetable);
            }
            catch (Exception e) { Diagnostics.ReportError(e); }
        }
    }
}
