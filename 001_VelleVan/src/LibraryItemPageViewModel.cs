/*
 * Declares a view model exposing only the PropertyChanged event that INotifyPropertyChanged
 * requires.
 */
using Xamarin.Forms;
using System.ComponentModel;

using Xamarin.CommunityToolkit.UI.Views;

namespace VelleVan
{
    public class LibraryItemPageViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
