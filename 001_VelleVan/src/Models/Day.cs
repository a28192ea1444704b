/*
 * Groups a day's sessions into three lists, each starting empty so callers can add without null
 * checks.
 */
using System.Collections.Generic;

namespace VelleVan.Models
{
    public class Day
    {
        public List<Session> altsession { get; set; } = new List<Session>();
        public List<Session> allSession { get; set; } = new List<Session>();
        public List<Session> activeSession { get; set; } = new List<Session>();

    }
}
