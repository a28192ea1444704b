/*
 * Event title with a list of type labels that starts empty.
 */
using System;
using System.Collections.Generic;

namespace VelleVan.Models
{
    public class CalendarEvent
    {
        public string Title { get; set; }
        public List<string> Type { get; set; } = new List<string>();
    }
}
