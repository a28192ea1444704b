/*
 * Holds one event record as plain settable properties: an id, creation time, active flag,
 * priority, title, type and link.
 */
using System;

namespace VelleVan.Dev.Models
{
    public class Event
    {
        public int id { get; set; }
        public DateTime createTime { get; set; }
        public bool active { get; set; }
        public int priority { get; set; }
        public string title { get; set; }
        public string type { get; set; }
        public string link { get; set; }
    }
}
