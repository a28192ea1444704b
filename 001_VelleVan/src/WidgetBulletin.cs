/*
 * Home-page card for the daily bulletin, filled from the bulletin with the latest parsed creation
 * time. At start LoadCache feeds it the cached JSON stored under "Bulletin", and Refresh feeds it
 * a live CMS fetch. Both paths go through UpdateData, which sets the card text, relevancy and
 * visibility together. A tap opens the shown bulletin's Ref in a modal detail page.
 */
using VelleVan.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelleVan
{
    /// <summary>
    /// Shows the newest daily bulletin, hiding the card when none exist.
    /// </summary>
    public class WidgetBulletin : WidgetBase
    {
        private Bulletin latestBulletin;

        public WidgetBulletin()
        {
            WidgetName = "Bulletin";
        }

        public override async Task LoadCache()
        {
            try
            {
                // Any failure while reading or parsing the cache is swallowed and leaves the
                // card's previous values.
                string cmsresult = await Filewrite.loadDataByKey("Bulletin", "");
                List<Bulletin> bulletins = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Bulletin>>(cmsresult);
                UpdateData(bulletins);
            }
            catch (Exception) { }
        }

        public void UpdateData(List<Bulletin> bulletins)
        {
            refreshed = true;
            // Bulletins are sorted newest first by parsed time, and an empty list gives null and
            // the placeholder below.
            latestBulletin = bulletins.OrderByDescending(x => x.parsedCreateTime).FirstOrDefault();

            if (latestBulletin != null)
            {
                Title = latestBulletin.Subject;
                Context = latestBulletin.Category;
                Subcontext = latestBulletin.Applicant;
                Footer = latestBulletin.CreateTime;

                // This counts whole calendar days, so a bulletin created yesterday at 23:59 gives
                // 1 and relevancy 4. One from today gives 8, and one from four days ago gives 1.
                int dayBetween = (DateTime.Now.Date - latestBulletin.parsedCreateTime.Date).Days;
                if (dayBetween == 0)
                {
                    Relevancy = 8;
                }
                else if (dayBetween <= 3)
                {
                    Relevancy = 4;
                }
                else
                {
                    Relevancy = 1;
                }

                Visible = true;
            }
            else
            {
                Title = "No Bulletin";
                Context = "No new bulletin";
                Subcontext = "";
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
                // Errors from the fetch or from UpdateData are reported rather than rethrown, so
                // the card keeps whatever it showed before.
                UpdateData(await CMS.GetDailyBulletin());
            }
            catch (Exception e) { Diagnostics.ReportError(e); }
        }

        public override void OnTap()
        {
            base.OnTap();

            if (latestBulletin != null)
            {
                MainProgram.mainPage.Navigation.PushModalAsync(new BulletinDetailPage(latestBulletin.Ref, "Bulletin"));
            }
        }
    }
}
