using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelleVan
{
    /// <summary>
    /// Bindable base for a Home widget card: name, title, context lines and footer, whether it
    /// shows, and how relevant it is now (the board is sorted by Relevancy), plus a tap command.
    /// </summary>
    public class WidgetBase : BasePageViewModel
    {
        private string _widgetName;
        private string _title;
        private string _context;
        private string _subcontext;
        private string _footer;
        private bool _visible;
        private int _relevancy;

        /// <summary>
        /// Set by subclasses once their data has been shown at least once.
        /// </summary>
        public bool refreshed;

        public HomePageViewModel Homepage { get; set; }

        public WidgetBase()
        {
            // The lambda calls the virtual OnTap, so each subclass override runs on tap.
            tap = new Command(() => { OnTap(); });
        }

        public ICommand tap { get; private set; }

        public virtual Task LoadCache()
        {
            return Task.CompletedTask;
        }

        public virtual Task Refresh()
        {
            return Task.CompletedTask;
        }

        public virtual void OnTap()
        {

        }

        public string WidgetName
        {
            get => _widgetName;
            set => SetProperty(ref _widgetName, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Context
        {
            get => _context;
            set => SetProperty(ref _context, value);
        }

        public string Subcontext
        {
            get => _subcontext;
            set => SetProperty(ref _subcontext, value);
        }

        public string Footer
        {
            get => _footer;
            set => SetProperty(ref _footer, value);
        }

        public bool Visible
        {
            get => _visible;
            set => SetProperty(ref _visible, value);
        }

        public int Relevancy
        {
            get => _relevancy;
            set => SetProperty(ref _relevancy, value);
        }
    }
}
