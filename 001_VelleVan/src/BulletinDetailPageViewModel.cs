/*
 * Loads the bulletin HTML for href into Content after passing it through GetOvverideRes. Until the
 * load finishes, Content holds GetOvverideRes applied to an empty string.
 */
using System;
using P42.Utils;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace VelleVan
{
	public class BulletinDetailPageViewModel : HTMLContentViewModel{
		string href;
		WebView webview;
		string _title = "";
		string _content = "";

		public BulletinDetailPageViewModel(string _href, WebView _webview){
			this.Content = GetOvverideRes(""); 
			this.href = _href;
			this.webview = _webview;
			Initialize();
		}
		public async void Initialize()
		{
			var html = await CMS.GetBulletinContent(this.href, 3);
			// On a null result, Content and title keep their initial values.
			if (html == null) return;
			html = GetOvverideRes(html);
			this.Content = html;
			this.title = "Bulletin";
		}
		public string title { get { return _title; } set { SetProperty(ref _title, value); } }
		public string Content { get { return _content; } set { SetProperty(ref _content, value); } }
	}
}
