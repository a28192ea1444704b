/*
 * Describes report cards: Report holds one report and parses its TestDay, and ReportRecord holds
 * one subject line. ReportRecords gathers the lines with flags and raw HTML, starting with no
 * records, empty HTML, Success true and CanParse false.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelleVan.Models
{
    public class Report
    {
        public string YearRange { get; set; }
        public string Title { get; set; }
        public string Ref { get; set; }
        public string TestDay { get; set; }

        [JsonIgnore]
        public DateTime parseTime
        {
            get
            {
                var date = TestDay;

                DateTime result;

                // A TestDay shorter than two characters, or one that will not parse, gives a date
                // ten years before today; a null TestDay throws on Length.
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

    public class ReportRecord
    {
        public string Subject { get; set; }
        public string Grade { get; set; }
        public string Teacher { get; set; }
        public string Comment { get; set; }
        public string Level { get; set; }
        public string Score { get; set; }
        public string AverageScore { get; set; }

        [JsonIgnore]
        public bool isTeacher
        {
            get
            {
                // True only for a non-null, non-empty Teacher; a name of only spaces still counts.
                if(Teacher != "" && Teacher != null)
                {
                    return true;
                } 
                else
                {
                    return false;
                }
            }
            set { }
        }
    }

    public class ReportRecords
    {
        public bool CanParse = false;
        public List<ReportRecord> Records = new List<ReportRecord>();
        public string HtmlData = "";
        public bool Success = true;
    }

}
