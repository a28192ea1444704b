/*
 * Home-page card for backend events. Refresh fetches the list over HTTP, and UpdateData keeps the
 * active event with the highest priority. That priority becomes the card's relevancy unchanged, so
 * the backend decides where the card ranks. With no active event, the card hides with zero
 * relevancy.
 */
using VelleVan.Dev.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace VelleVan
{
    /// <summary>
    /// Shows the backend's active event of highest priority; a tap opens its link.
    /// </summary>
    public class WidgetEvents : WidgetBase
    {
        private Event currentEvent;

        public WidgetEvents()
        {
            WidgetName = "Events";
        }

        public void UpdateData(List<Event> events)
        {
            refreshed = true;
            // OrderByDescending is stable, so among active events with equal priority the first in
            // the list wins.
            currentEvent = events.Where(x => x.active).OrderByDescending(x => x.priority).FirstOrDefault();

            if (currentEvent != null)
            {
                Title = currentEvent.title;
                Context = currentEvent.type;
                Subcontext = "";
                Footer = currentEvent.createTime.ToString("yyyy-MM-dd");
                // The raw priority competes with other cards' fixed scores. For example, priority
                // 9 outranks a bulletin from today, which scores 8.
                Relevancy = currentEvent.priority;
                Visible = true;
            }
            else
            {
                Title = "No Events";
                Context = "";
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
                UpdateData(await HttpManager.GetEvents());
            }
            catch (Exception e) { Diagnostics.ReportError(e); }
        }

        public override async void OnTap()
        {
            base.OnTap();

            // With no event, or an event with an empty link, the tap does nothing beyond the base
            // call.
            if (!string.IsNullOrEmpty(currentEvent?.link))
            {
                await Browser.OpenAsync(currentEvent.link, BrowserLaunchMode.External);
            }
        }
    }
}
