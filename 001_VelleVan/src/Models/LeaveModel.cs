/*
 * Holds a leave application as strings and reformats its start and end for display. parsedfromdate
 * and parsedtodate split the stored value after its tenth character and insert a space. They then
 * parse the result and print it as month-day and 24-hour time.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Essentials;
using System.Globalization;
using Xamarin.Forms;

namespace VelleVan.Models
{
    public class Leave
    {
        /// <summary>
        /// A fixed en-US culture keeps the output independent of device settings.
        /// </summary>
        CultureInfo culture = new CultureInfo("en-US");

        public string fromdate { get; set; }
        public string todate { get; set; }
        public string applicationdate { get; set; }
        public string duration { get; set; }
        public string state { get; set; }

        public string parsedfromdate
        {
            get
            {
                // Assumes a ten-character date followed directly by the time. A value shorter than
                // ten characters makes Substring throw, and a null value throws before that.
                var datestring = fromdate.Substring(0, 10) + " " + fromdate.Substring(10);

                DateTime result;
                if (DateTime.TryParse(datestring, out result))
                {
                    return result.ToString("M-d H:mm", culture);
                }
                else
                {
                    // When parsing fails, the spaced string is shown as is.
                    return datestring;
                }
            }
            set { }
        }
        public string parsedtodate
        {
            get
            {
                var datestring = todate.Substring(0, 10) + " " + todate.Substring(10);

                DateTime result;
                if (DateTime.TryParse(datestring, out result))
                {
                    return result.ToString("M-d H:mm", culture);
                }
                else
                {
                    return datestring;
                }
            }
            set { }
        }
    }


	public class LeaveEmail
    {
        public string sid { get; set; }
        public string name { get; set; }
        public string sirname { get; set; }
        public DateTime day { get; set; }
        public int duration { get; set; }
    }
}
