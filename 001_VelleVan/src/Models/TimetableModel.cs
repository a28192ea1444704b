/*
 * Holds timetable data: Timetable lists periods, and TimetableDesktopDay pairs a day label with a
 * date string. TimetableDate is a bindable day tab whose displayName, starting at "MON", and index
 * raise PropertyChanged only when the value actually changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace VelleVan.Models
{
    public class Timetable
    {
        public List<Period> Periods { get; set; } = new List<Period>();
    }

    public class TimetableDate : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        string _displayName = "MON";

        public string displayName { 
            get
            {
                return _displayName;
            }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    NotifyPropertyChanged();
                    
                }
            }
        }

        int _index;

        public int index { 
            get
            {
                return _index;
            }
            set
            {
                // Comparing first means setting the same index again triggers no binding update.
                if(_index != value)
                {
                    _index = value;
                    NotifyPropertyChanged();
                }
            }
        }
    }

    public class TimetableDesktopDay
    {
        public string day { get; set; }
        public string date { get; set; }
    }
}
