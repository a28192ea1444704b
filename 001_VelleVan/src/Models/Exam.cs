/*
 * Exam row whose Date and Time text become start and end DateTimes, display strings and a relative
 * countdown. Each parser takes the fifth space-separated word of Date as the date, and the start
 * or end time comes from the part of Time before or after a '-'. An unparsable date gives ten
 * years before today, which daysRemainingFrom reports as "No date". Formatting uses a fixed en-US
 * culture.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace VelleVan.Models
{
    public class Exam
    {
        public string Code { get; set; }
        public string Subject { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string Room { get; set; }
        public string SeatNo { get; set; }

        [JsonIgnore]
        public DateTime parsedDatetime
        {
            set { }
            get
            {
                // Date needs at least five space-separated words; the fifth holds the date itself.
                if (DateTime.TryParse(Date.Split(' ')[4], out DateTime result))
                {
                    // For Time "09:00-11:00" the start is 09:00, added to midnight of the date; an
                    // unparsable time leaves the result at midnight.
                    if (TimeSpan.TryParse(Time.Split("-")[0], out TimeSpan startTime))
                        result = result + startTime;
                    return result;
                }
                else
                    return DateTime.Today.AddYears(-10);
            }
        }

        [JsonIgnore]
        public DateTime parsedEndDatetime
        {
            set { }
            get
            {
                if (DateTime.TryParse(Date.Split(' ')[4], out DateTime result))
                {
                    // Uses the part after '-', so Time must contain one.
                    if (TimeSpan.TryParse(Time.Split("-")[1], out TimeSpan endTime))
                        result = result + endTime;
                    return result;
                }
                else
                    return DateTime.Today.AddYears(-10);
            }
        }

        [JsonIgnore]
        public string parsedDay
        {
            set { }
            get
            {
                var piece = Date.Split(' ')[4];
                if (DateTime.TryParse(piece, out DateTime result))
                {
                    // Abbreviated weekday, two-digit day and abbreviated month in English;
                    // unparsable text is returned unchanged.
                    return result.ToString("ddd dd MMM", culture);
                } else
                    return piece;
            }
        }

        [JsonIgnore]
        public string daysRemaining
        {
            set { }
            get
            {
                return daysRemainingFrom(DateTime.Now);
            }
        }

        /// <summary>
        /// True for 1 or -1, which selects the singular unit word.
        /// </summary>
        private bool isOne(Int32 k)
        {
            if (k == 1 || k == -1)
                return true;
            return false;
        }
        /// <summary>
        /// Compares calendar dates first, then on the same day counts whole hours, and within an
        /// hour whole minutes, with "Ago" forms for the past. Example: exam at 10:00 with fromDate
        /// 07:30 that day gives days 0 and TotalHours 2.5, truncated to 2, so "2 Hours"; at 09:20
        /// hours is 0 and minutes 40 gives "40 Minutes".
        /// </summary>
        public string daysRemainingFrom(DateTime fromDate)
        {
            DateTime from = parsedDatetime;
            // Only a date that did not parse (the ten-years-back fallback of parsedDatetime) gives
            // "No date"; an exam in an earlier year still counts its days.
            if (from != DateTime.Today.AddYears(-10))
            {
                DateTime current = fromDate;
                // Subtracting dates without times means 23:00 against an exam at 01:00 the next
                // day still counts as one day.
                var ts = from.Date - current.Date;
                Int32 days = ts.Days;
                if (days == 1)
                    return String.Format("Tommorrow");
                if (days > 1)
                    return String.Format("{0} Days" ,days);
                if (days == 0)
                {
                    var difference = from - current;
                    // The cast truncates toward zero, so anything under an hour either way gives 0
                    // and falls to the minute branch.
                    Int32 hours = (Int32)difference.TotalHours;

                    if (hours != 0)
                    {
                        if (hours < 0)
                        {
                            if (isOne(-hours))
                                return String.Format("{0} Hour Ago", -hours);
                            return String.Format("{0} Hours Ago" ,- hours);
                        }
                        else
                        {
                            if (isOne(hours))
                                return String.Format("{0} Hour", hours);
                            return String.Format("{0} Hours", hours);
                        }

                    }
                    // At exactly the start time this is 0, giving "0 Minutes".
                    int mins = (int)difference.TotalMinutes;
                    
                    if (mins < 0)
                    {
                        if (isOne(-mins))
                            return String.Format("{0} Minute Ago", -mins);
                        return String.Format("{0} Minutes Ago", -mins);
                    }
                    if (isOne(mins))
                        return String.Format("{0} Minute", mins);
                    return String.Format("{0} Minutes", mins);
                }
                if (days == -1)
                    return String.Format("Yesterday");
                if (days < 0)
                {
                    return String.Format("{0} Days ago", -days);
                }
            }
            return "No date";
        }

        [JsonIgnore]
        public string parsedDate
        {
            set { }
            get
            {
                var piece = Date.Split(' ')[4];
                if (DateTime.TryParse(piece, out DateTime result))
                {
                    // Year, month and day with no leading zeros on month or day.
                    return result.ToString("yyyy-M-d", culture);
                }
                else
                    return piece;
            }
        }
        /// <summary>
        /// A fixed English culture keeps day and month names independent of the device language.
        /// </summary>
        [JsonIgnore]
        private CultureInfo culture = new CultureInfo("en-US");
    }
}
