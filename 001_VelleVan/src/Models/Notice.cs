/*
 * Holds a notice's title, time string and reference. parseTime rebuilds the first three
 * slash-separated parts of Time with dashes and parses that.
 */
using System;
using Newtonsoft.Json;

namespace VelleVan.Models
{
    public class Notice
    {
        public string Title { get; set; }
        public string Time { get; set; }
        public string Ref { get; set; }

        [JsonIgnore]
        public DateTime parseTime
        {
            get
            {
                // Time must hold at least two slashes, or the indexing throws; a failed parse
                // returns a date ten years before today.
                var datetime = Time.Split('/');
                var date = datetime[0] + "-" + datetime[1] + "-" + datetime[2];

                DateTime result;

                if (date.Length >= 2 && DateTime.TryParse(date, out result))
                {
                    return result;
                }
                else
                {
                    return DateTime.Today.AddYears(-10);
                }
            }
            set { }
        }
    }
}
