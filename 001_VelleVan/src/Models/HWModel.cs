/*
 * Models a homework item whose due date is kept as the raw string and turned into labels and dates
 * on demand. daysRemaining, dueDay and daysRemainingFrom all parse due with DateTime.TryParse
 * under the current culture and count whole calendar days, ignoring time of day. They differ only
 * in the reference date and in the wording for overdue and unparsable cases. Homeworks wraps a
 * list that starts empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace VelleVan.Models
{
    public class Homework : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string course { get; set; }
        public string teacher { get; set; }
        public string addtime { get; set; }
        public string desc { get; set; }
        public string due { get; set; }
        public string pageID { get; set; }
        public string homeworkID { get; set; }

        [JsonIgnore]
        public string daysRemaining
        {
            get
            {
                DateTime dueTime;
                // Subtracting the two Date parts counts calendar days: a due at 08:00 three days
                // after today gives 3 and "Due in 3 days", even when read late in the evening. A
                // null or unparsable due gives "No Duedate".
                if(DateTime.TryParse(due, out dueTime))
                {
                    int dateDifference = (dueTime.Date - DateTime.Now.Date).Days;
                    if (dateDifference == 1)
                    {
                        return "Due Tomorrow";
                    }
                    else if (dateDifference > 1)
                    {
                        return string.Format("Due in {0} days", dateDifference);
                    }
                    else if (dateDifference == 0)
                    {
                        return "Due Today";
                    }
                    else if (dateDifference == -1)
                    {
                        return "Due Yesterday";
                    }
                    else if (dateDifference < 0)
                    {
                        // Negated so the count reads positive: a due two days before today gives
                        // "2 Days Overdue".
                        return string.Format("{0} Days Overdue", -dateDifference);
                    }
                    else
                    {
                        return "No Duedate";
                    }
                }
                else
                {
                    return "No Duedate";
                }
            }
            // Assignments are discarded; the label is always derived from due.
            set 
            {
            }
        }

        /// <summary>
        /// Same day count as daysRemaining but measured from fromDate. Overdue items read "Overdue
        /// for N Days", and a due that will not parse gives "Due".
        /// </summary>
        public string dueDay(DateTime fromDate)
        {
            DateTime dueTime;
            if (DateTime.TryParse(due, out dueTime))
            {
                int dateDifference = (dueTime.Date - fromDate.Date).Days;
                if (dateDifference == 1)
                {
                    return "Due Tomorrow";
                }
                else if (dateDifference > 1)
                {
                    return string.Format("Due in {0} days", dateDifference);
                }
                else if (dateDifference == 0)
                {
                    return "Due Today";
                }
                else if (dateDifference == -1)
                {
                    return "Due Yesterday";
                }
                else if (dateDifference < 0)
                {
                    return string.Format("Overdue for {0} Days", -dateDifference);
                }
                else
                {
                    return "Due";
                }
            }
            else
            {
                return "Due";
            }
        }

        /// <summary>
        /// Matches daysRemaining label for label, but counts from fromDate instead of today, so a
        /// fromDate one day before the due date gives "Due Tomorrow".
        /// </summary>
        public string daysRemainingFrom(DateTime fromDate)
        {
            DateTime dueTime;
            if (DateTime.TryParse(due, out dueTime))
            {
                int dateDifference = (dueTime.Date - fromDate.Date).Days;
                if (dateDifference == 1)
                {
                    return "Due Tomorrow";
                }
                else if (dateDifference > 1)
                {
                    return string.Format("Due in {0} days", dateDifference);
                }
                else if (dateDifference == 0)
                {
                    return "Due Today";
                }
                else if (dateDifference == -1)
                {
                    return "Due Yesterday";
                }
                else if (dateDifference < 0)
                {
                    return string.Format("{0} Days Overdue", -dateDifference);
                }
                else
                {
                    return "No Duedate";
                }
            }
            else
            {
                return "No Duedate";
            }
        }

        [JsonIgnore]
        public DateTime parsedDatetime
        {
            get
            {
                DateTime dueTime;
                if (DateTime.TryParse(due, out dueTime))
                {
                    return dueTime;
                }
                else
                {
                    // An unparsable or null due yields a date ten years before today instead of
                    // throwing, so callers always get a usable DateTime.
                    return DateTime.Today.AddYears(-10);
                }
            }
            set { }
        }

        /// <summary>
        /// isRefreshing and isChecked are plain auto-properties that raise no change notification,
        /// so a binding will not see updates made after it first reads them.
        /// </summary>
        [JsonIgnore]
        public bool isRefreshing
        {
            get;
            set;
        }

        [JsonIgnore]
        public bool isChecked
        {
            get;
            set;
        }
    }

    public class Homeworks
    {
        /// <summary>
        /// Public field; Newtonsoft serialises public fields as well as properties, so i is written
        /// out alongside homeworks.
        /// </summary>
        public int i;
        public List<Homework> homeworks { get; set; } = new List<Homework>();
    }
}
