/*
 * Base for home-screen tiles: it holds a bindable title, subtitle, footer, two icons and an accent
 * colour, each raising PropertyChanged only when the value actually changes. A tap command
 * forwards to the virtual OnTap that subclasses override to navigate, and the constructor
 * subscribes to MainProgram.ThemeRefresh so the accent follows the house colour.
 */
using System.Windows.Input;
using Xamarin.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VelleVan.Modules
{
    public class ModuleBase : INotifyPropertyChanged
    {
        

        // These fields hold the values for the public properties
        private string _title;

        private string _subtitle;
        private string _footer;
        private ImageSource _icon;
        private ImageSource _icon2;
        private Color _accent;

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Assigned from outside; subclasses navigate through its homepage, so it must be set
        /// before the first tap.
        /// </summary>
        public HomePageViewModel viewModel;
        public ModuleBase()
        {
            // The lambda calls the virtual method, so the subclass override runs.
            tap = new Command(()=>{ OnTap();});
            // The static event keeps a reference to this module while it is subscribed; Accent
            // stays at its default until the event first fires.
            MainProgram.ThemeRefresh += RefreshTheme;
        }

        public void RefreshTheme()
        {
            Accent = MainProgram.housePrimaryColor();
        }

        public ICommand tap { get; private set; }
        /// <summary>
        /// Does nothing here; overrides call it and then push their page.
        /// </summary>
        public virtual void OnTap()
        {
            
        }

        public string Title
        {
            get => _title;
            set
            {
                // The same equality guard as the other setters, so assigning an unchanged value
                // raises no event.
                if (_title != value)
                {
                    _title = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string Subtitle
        {
            get => _subtitle;
            set
            {
                if (_subtitle == value)
                    return;

                _subtitle = value;
                NotifyPropertyChanged();
            }
        }

        public string Footer
        {
            get => _footer;
            set
            {
                if (_footer == value)
                    return;

                _footer = value;
                NotifyPropertyChanged();
            }
        }

        public ImageSource Icon
        {
            get => _icon;
            set
            {
                if (_icon == value)
                    return;

                _icon = value;
                NotifyPropertyChanged();
            }
        }

        public ImageSource Icon2
        {
            get => _icon2;
            set
            {
                if (_icon2 == value)
                    return;

                _icon2 = value;
                NotifyPropertyChanged();
            }
        }
        

        public Color Accent
        {
            get => _accent;
            set
            {
                if (_accent == value)
                    return;

                _accent = value;
                NotifyPropertyChanged();
            }
        }
    }
}
