/*
 * Holds one attendance entry (class, date text, type) and derives display values from it: readable
 * date text, a type label, a hex colour per type and a parsed DateTime. The derived properties
 * carry JsonIgnore so only Type, Class and Date serialise, and their empty setters discard any
 * assigned value.
 */
using Newtonsoft.Json;
using System;

namespace VelleVan.Models
{
    public class AttendanceRecord
    {
        public AttendanceRecord(string _class, string date, AttendanceType type)
        {
            this.Class = _class;
            this.Date = date;
            this.Type = type;
        }
        public AttendanceType Type { get; set; }
        public string Class { get; set; }
        public string Date  { get; set; }

        [JsonIgnore]
        public string parsedDate
        {
            get
            {
                // Date stores words joined by underscores; swapping them for spaces gives the
                // display text, so "a_b" becomes "a b".
                return Date.Replace('_', ' ');
            }
            set { }
        }

        [JsonIgnore]
        public string parsedType
        {
            get
            {
                string t;
                // Each of the seven named types maps to its own name; any other value gives
                // "Unknown".
                switch (Type)
                {
                    case AttendanceType.Late:
                        t = "Late";
                        break;
                    case AttendanceType.Unapproved:
                        t = "Unapproved";
                        break;
                    case AttendanceType.Unrecorded:
                        t = "Unrecorded";
                        break;
                    case AttendanceType.Sick:
                        t = "Sick";
                        break;
                    case AttendanceType.Approved:
                        t = "Approved";
                        break;
                    case AttendanceType.Early:
                        t = "Early";
                        break;
                    case AttendanceType.Present:
                        t = "Present";
                        break;
                    default:
                        t = "Unknown";
                        break;
                }
                return t;

            }
            set { }
        }
        /// <summary>
        /// Despite the name, this returns a hex colour string for the type; Present has no case of
        /// its own and takes the default colour, like any unlisted value.
        /// </summary>
        [JsonIgnore]
        public string TypeString
        {
            get
            {
                String color;
                switch (Type)
                {
                    case AttendanceType.Late:
                        color = "#ff453a";
                        break;
                    case AttendanceType.Unapproved:
                        color = "#5e5ce6";
                        break;
                    case AttendanceType.Unrecorded:
                        color = "#d1d1d6";
                        break;
                    case AttendanceType.Sick:
                        color = "#f4cb00";
                        break;
                    case AttendanceType.Approved:
                        color = "#0a84ff";
                        break;
                    case AttendanceType.Early:
                        color = "#30d158";
                        break;
                    default:
                        color = "#5ac7fa";
                        break;
                }
                return color;
            }
            set { }
        }
        [JsonIgnore]
        public DateTime parsedDatetime
        {
            get
            {
                // Only the piece after the first underscore is parsed, so "a_b_c" parses "b"; with
                // no underscore or unparsable text there, the result falls back to ten years
                // before today.
                var piece = Date.Split('_');
                if (piece.Length >= 2 && DateTime.TryParse(piece[1], out DateTime result))
                    return result;
                else
                    return DateTime.Today.AddYears(-10);
            }
            set { }
        }
    }
}
