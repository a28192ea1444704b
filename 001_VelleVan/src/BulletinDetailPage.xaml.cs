/*
 * Creates a detail page titled by the caller and binds it to a bulletin view model only when the
 * title is exactly "Bulletin".
 */
using Xamarin.Forms;

namespace VelleVan
{
	public partial class BulletinDetailPage : ContentPage
	{
		public BulletinDetailPage(string href, string title)
		{
			this.Title = title;
			InitializeComponent();
			if (title == "Bulletin")
				BindingContext = new BulletinDetailPageViewModel(href, this.webview);
			else
				BindingContext = new NoticeDetailPage(href, this.webview);
		}
	}
}
