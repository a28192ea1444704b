/*
 * Models timetable periods and their sessions. A Period holds its time span, an ordered list of
 * sessions and alternative sessions keyed by an int. Session derives its display values from its
 * stored fields. Only teacher raises PropertyChanged, so a new teacher value is the only change
 * that reaches bindings after their first read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelleVan.Models
{
    public class Period
    {
        public string periodSpan { get; set; }
        public List<Session> Sessions { get; set; } = new List<Session>();
        public Dictionary<int, Session> altSessions { get; set; } = new Dictionary<int, Session>();
    }
    
    public class Session : INotifyPropertyChanged
    {
        /// <summary>
        /// The weekday index (0 is Monday); a public field, so Newtonsoft keeps it in the cache.
        /// </summary>
        public int day;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _teacher;

        public string Name { get; set; }
        public string Id { get; set; }
        public string subjectName { get; set; }
        public string className { get; set; }
        public TimeSpan startTime { get; set; }
        public TimeSpan endTime { get; set; }
        public string teacher
        {
            get
            {
                return _teacher;
            }
            set
            {
                // Raises the change on every assignment, even when the value is unchanged.
                _teacher = value;
                this.OnPropertyChanged("teacher");
            }
        }
        public string classroom { get; set; }
        public bool isAlt { get; set; }

        public System.Windows.Input.ICommand tap {
            get
            {
                // A new Command is built on each read; running it starts
                // HttpManager.SwitchToFullnameAsync with this session and does not wait for it to
                // finish.
                return new Command(()=> {
                    HttpManager.SwitchToFullnameAsync(this);
                });
            }
        }

        [JsonIgnore]
        public string formattedPeriod
        {
            get
            {
                // TimeSpan hours without a leading zero: a start of 08:05 and an end of 08:45 give
                // "8:05-8:45". Only the hours part is used, so a span of a day or more loses its
                // days.
                return startTime.ToString(@"h\:mm") + "-" + endTime.ToString(@"h\:mm");
            }
            set { }
        }

        [JsonIgnore]
        public bool DisplayID
        {
            get
            {
                // An empty Id still counts as present; only null hides it.
                if (Id == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            set { }
        }

        [JsonIgnore]
        public string displayColor
        {
            get
            {
                // Alternative sessions get a fixed grey; all others take the house primary colour
                // as hex.
                if(isAlt)
                {
                    return "#c7c7cc";
                } else
                {
                    return MainProgram.housePrimaryColor().ToHex();
                }
            }
            set { }
        }

        [JsonIgnore]
        public string subjectColor
        {
            get
            {
                return ColorUtilities.GetSubjectColor(subjectName);
            }
            set { }
        }
    }

    public class Subject
    {
        public string subjectName { get; set; }
        public string className { get; set; }
        public List<Test> tests { get; set; } = new List<Test>();
    }
}
