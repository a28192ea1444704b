/*
 * Makes a data template whose content is defined in the paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelleVan.Controls
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class CalendarHeader : DataTemplate
	{
		public CalendarHeader()
		{
			// Loads the template from that XAML markup.
			InitializeComponent();
		}
	}
}
