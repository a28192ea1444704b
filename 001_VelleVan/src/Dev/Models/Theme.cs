/*
 * Describes a colour theme whose accents are stored as hex strings and read back as Xamarin.Forms
 * colours. Only selected and loading raise PropertyChanged, and only when the new value differs,
 * so bindings refresh on real changes. The JsonIgnore members keep this view state and the derived
 * colours out of JSON. That leaves id, the two accents, Name and Description as the serialised
 * shape.
 */
using System.ComponentModel;

using Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Essentials;
using System.Resources;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace VelleVan.Dev.Models
{
    public class Theme : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public string id { get; set; }
        public string PrimaryAccent { get; set; }
        public string SecondaryAccent { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        [JsonIgnore]
        double _selected { get; set; }

        [JsonIgnore]
        public double selected
        {
            get
            {
                return _selected;
            }
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    NotifyPropertyChanged();
                }
            }
        }

        [JsonIgnore]
        bool _loading = false;

        [JsonIgnore]
        public bool loading
        {
            get
            {
                return _loading;
            }
            set
            {
                if (_loading != value)
                {
                    _loading = value;
                    NotifyPropertyChanged();
                }
            }
        }

        [JsonIgnore]
        public Color primaryColor
        {
            get
            {
                // Parsed on every read, so a new PrimaryAccent shows on the next read, though no
                // change is raised for primaryColor itself.
                return Color.FromHex(PrimaryAccent);
            }
            // The empty setter discards any value; the colour always comes from the hex string.
            set { }
        }

        [JsonIgnore]
        public Color secondaryColor
        {
            get
            {
                return Color.FromHex(SecondaryAccent);
            }
            set { }
        }
    }
}
