using Newtonsoft.Json;
using System;

namespace VelleVan.Models
{
    /// <summary>
    /// One activity record, with every field kept as the raw string.
    /// </summary>
    public class Activity
    {
        public string Date { get; set; }
        public string Type { get; set; }
        public string Kind { get; set; }
        public string Teacher { get; set; }
        public string Recorder { get; set; }
        public string Count { get; set; }
        public string Timespan { get; set; }
        public string Remark { get; set; }

        [JsonIgnore]
        public DateTime parseTime
        {
            // The setter discards writes, so only the getter matters.
            set { }
            get
            {
                var piece = Date;
                // No text, text under two characters or text that fails to parse falls back to ten
                // years before today, which sorts it before real dates.
                if (piece != null && piece.Length >= 2 && DateTime.TryParse(piece, out DateTime result))
                    return result;
                else
                    return DateTime.Today.AddYears(-10);
            }
        }
    }
}
