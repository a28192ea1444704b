/*
 * Named group of substands; the list starts empty rather than null.
 */
using System.Collections.Generic;

namespace VelleVan.Models
{
    public class AchivementStrand
    {
        public string name { get; set; }
        public List<AchivementSubstand> substands { get; set; } = new List<AchivementSubstand>();

    }
}
