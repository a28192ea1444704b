/*
 * Page that shows or hides the dia element from the stored capabilities value and pushes the
 * conditions, privacy or diagnostics page when its handlers fire.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorePage : ContentPage
    {
        public MorePage()
        {
            InitializeComponent();
            // Not awaited, so the constructor continues once the method reaches its first
            // incomplete await.
            CapabilityRefresh();
        }

        public async void CapabilityRefresh()
        {
            // Only the exact string "true" shows dia; any other value, including different casing,
            // hides it.
            if (await Filewrite.loadDataByKey("capabilities", "false") == "true")
            {
                dia.IsVisible = true;
            }
            else
            {
                dia.IsVisible = false;
            }
        }

        /// <summary>
        /// Each handler builds a new page on every call and leaves the push task unawaited.
        /// </summary>
        void Conditions(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ConditionsPage());
        }

        void Privacy(object sender, EventArgs e)
        {
            Navigation.PushAsync(new PrivacyPage());
        }

        void Diagnostics(object sender, EventArgs e)
        {
            Navigation.PushAsync(new DiagnosticsPage());
        }
    }
}
