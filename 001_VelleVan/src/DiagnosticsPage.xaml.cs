/*
 * Builds the compiled XAML page, binds it to a DiagnosticsPageViewModel created with the page
 * itself, and hands Validate events to that view model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiagnosticsPage : ContentPage
    {
        public DiagnosticsPage()
        {
            InitializeComponent();
            BindingContext = new DiagnosticsPageViewModel(this);
    }

        /// <summary>
        /// The cast relies on BindingContext still being the view model set in the constructor; any
        /// other object there throws InvalidCastException.
        /// </summary>
        void Validate(object sender, EventArgs e)
        {
            ((DiagnosticsPageViewModel)BindingContext).Validate();
        }
    }
}
