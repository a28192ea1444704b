/*
 * One dated attendance state with a display colour derived from it.
 */
namespace VelleVan.Models
{
    public class ECAAttendance
    {
        public string date { get; set; }
        public string state { get; set; }
        /// <summary>
        /// Maps "Absent", "Present" and "Unrecorded" to hex colours; any other state, including
        /// null, gets the Unrecorded grey, and writes are discarded.
        /// </summary>
        public string stateColor
        {
            get
            {
                switch (state)
                {
                    case "Absent":
                        return "#5e5ce6";
                    case "Present":
                        return "#34c759";
                    case "Unrecorded":
                        return "#d1d1d6";
                }
                return "#d1d1d6";
            }
            set { }
        }
    }
}
