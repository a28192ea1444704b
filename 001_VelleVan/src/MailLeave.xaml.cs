/*
 * Builds a leave notice page: it reads the embedded leave.html resource, fills its placeholder
 * words with dates from the current day and the profile name, and shows the result in a web view
 * that is disabled so it cannot be interacted with.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MailLeave : ContentPage
    {
        public MailLeave()
        {
            InitializeComponent();
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var path = "VelleVan." + "Resources.leave.html";
            using (System.IO.Stream stream = assembly.GetManifestResourceStream(path))
            using (var reader = new System.IO.StreamReader(stream))
            {

                var content = reader.ReadToEnd();
                // The replacements are plain text matches, so every occurrence of each placeholder
                // word is replaced; the start is midnight and the end is 23:59 of the current day.
                content = content.Replace("startTime", DateTime.Now.ToString("yyyy-MM-dd 00:00:00")).Replace("endTime", DateTime.Now.ToString("yyyy-MM-dd 23:59:00")).Replace("receiveName", MainProgram.Profile.Name);

                content = content.Replace("timeSent", DateTime.Now.ToString("yyyy-MM-dd"));

                wv.Source = new HtmlWebViewSource { Html = content };
            }
            EmailTime.Text = DateTime.Now.ToString("M月d日");
            this.wv.IsEnabled = false;
        }
    }
}
