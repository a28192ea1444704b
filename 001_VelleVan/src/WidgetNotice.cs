/*
 * Widget that shows the most recent notice by parsed time and ranks itself by that notice's age.
 * LoadCache reads the list cached under the "Notice" key, and Refresh fetches one through
 * CMS.GetNotice. Both pass the list to UpdateData, which keeps the chosen notice in latestNotice.
 * OnTap later uses that field to open the notice's detail page.
 */
using VelleVan.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelleVan
{
    public class WidgetNotice : WidgetBase
    {
        private Notice latestNotice;

        public WidgetNotice()
        {
            WidgetName = "Notice";
        }

        public override async Task LoadCache()
        {
            try
            {
                // Failures here are swallowed silently, whereas Refresh reports them.
                string cmsresult = await Filewrite.loadDataByKey("Notice", "");
                List<Notice> notices = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Notice>>(cmsresult);
                await UpdateData(notices);
            }
            catch (Exception) { }
        }

        public async Task UpdateData(List<Notice> notices)
        {
            refreshed = true;
            // An empty list yields null and takes the hidden, zero-relevancy branch; a null list
            // throws instead, which the callers' catch blocks handle.
            latestNotice = notices.OrderByDescending(x => x.parseTime).FirstOrDefault();

            if (latestNotice != null)
            {
                Title = latestNotice.Title;
                Context = "";
                Footer = latestNotice.Time;

                // Both sides are truncated to dates, so age is in calendar days. A notice from
                // 23:59 yesterday gives 1 and relevancy 7. Today gives 9, 4 to 7 days gives 4, and
                // anything older gives 2.
                int dayBetween = (DateTime.Now.Date - latestNotice.parseTime.Date).Days;
                if (dayBetween == 0)
                {
                    Relevancy = 9;
                }
                else if (dayBetween <= 3)
                {
                    Relevancy = 7;
                }
                else if (dayBetween <= 7)
                {
                    Relevancy = 4;
                }
                else
                {
                    Relevancy = 2;
                }

                Visible = true;
            }
            else
            {
                Title = "No Notice";
                Context = "No new notice";
                Footer = "None";
                Relevancy = 0;

                Visible = false;
            }
        }

        public override async Task Refresh()
        {
            try
            {
                await base.Refresh();
                List<Notice> notices = await CMS.GetNotice(3);
                await UpdateData(notices);
            }
            catch (Exception e) { Diagnostics.ReportError(e); }
        }

        public override void OnTap()
        {
            base.OnTap();

            if (latestNotice != null)
            {
                // PushModalAsync is not awaited, so OnTap returns before the page is shown.
                MainProgram.mainPage.Navigation.PushModalAsync(new BulletinDetailPage(latestNotice.Ref, "Notice"));
            }
        }
    }
}
