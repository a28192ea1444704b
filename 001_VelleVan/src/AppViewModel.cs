/*
 * Holds app-wide bindable state, which is a highlight color that the constructor sets to a light
 * gray hex value.
 */
using System.ComponentModel;
using Todoist.Net;
using Xamarin.Forms;

namespace VelleVan
{
    public class AppViewModel : BasePageViewModel, INotifyPropertyChanged
    {
        public AppViewModel accountPage;

        private string _highlightColor = "";

        public AppViewModel()
        {
            highlightColor = "#c7c7cc";
        }



        public string highlightColor
        {
            get { return _highlightColor; }
            set { SetProperty(ref _highlightColor, value); }
        }
    }
}
