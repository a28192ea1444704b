/*
 * Activity with name, day and teacher, plus its attendance entries, which start empty.
 */
using System.Collections.Generic;

namespace VelleVan.Models
{
    public class ECA
    {
        public string name { get; set; }
        public string day { get; set; }
        public string teacher { get; set; }

        public List<ECAAttendance> attendance { get; set; } = new List<ECAAttendance>();
    }
}
