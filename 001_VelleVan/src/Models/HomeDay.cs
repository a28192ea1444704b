/*
 * Bindable cell for one day: it exposes the date as text pieces and raises PropertyChanged for
 * selection and highlight so bound views update. Setting selected also notifies "unselected", the
 * inverse flag, because that value is computed from the same field.
 */
using System.ComponentModel;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System;
using System.Globalization;

namespace VelleVan.Models
{
    public class HomeDay : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private bool _selected;
        private Color _highlightColor = Color.Transparent;
        /// <summary>
        /// A plain field, so changing it raises no PropertyChanged for the text properties derived
        /// from it.
        /// </summary>
        public DateTime day;
        public bool selected
        {
            set
            {
                // The guard skips both notifications when the value is unchanged.
                if(_selected != value)
                {
                    _selected = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged("unselected");
                }
            }
            get { return _selected; }
        }
        public bool unselected
        {
            set
            {
                // Writing only raises the notification; the selection itself stays as it was.
                NotifyPropertyChanged();
            }
            get { return !_selected; }
        }

        public Color highlightColor
        {
            set
            {
                if (_highlightColor != value)
                {
                    _highlightColor = value;
                    NotifyPropertyChanged();
                }
            }
            get { return _highlightColor; }
        }


        public string dayString
        {
            get
            {
                // Uses the current culture's default format, unlike WeekDay.
                return day.ToString();
            }
            set { }
        }

        public string DateDay
        {
            get
            {
                string k = day.ToString("dd");
                // Drops a leading zero, so "07" becomes "7".
                if (k[0] == '0')
                    k = k.Remove(0, 1);
                return k;
            }
            set { }
        }
        public string WeekDay
        {
            get
            {
                return day.ToString("ddd", culture);
            }
            set { }
        }
        private CultureInfo culture = new CultureInfo("en-US");
    }
}
