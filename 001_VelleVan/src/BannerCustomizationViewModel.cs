/*
 * Builds the banner list for the customization page, with the built-in local banners first and
 * then the user's server banners. A server banner's HTML or image is downloaded only when its
 * server version differs from the one stored in Preferences; otherwise it is read from local
 * storage. UpdateBanners then marks the banner whose id is saved under "Banner" as selected.
 * completeLoading runs on both the success and the error path, so the page leaves its loading
 * state either way.
 */
using System;
using P42.Utils;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Net.Http;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VelleVan
{
	public class BannerCustomizationViewModel : LoadingPageViewModel
	{
		public BannerCustomizationPage page;
		ObservableCollection<Banner> _banners = new ObservableCollection<Banner>();
		public ObservableCollection<Banner> Banners { get { return _banners; } set { SetProperty(ref _banners, value); } }




		#region --Constructors--
		public BannerCustomizationViewModel(BannerCustomizationPage _page)
		{
			this.page = _page;
			Initialize();
		}
		public async void Initialize()
		{
			try{
				var predefined = ThemeManager.DefaultLocalBanners();
				var banners = new ObservableCollection<Banner>(predefined);

				var webBanners = await HttpManager.GetUserBanners(MainProgram.Profile.Number);
				foreach (var banner in webBanners)
				{
					//check version --> if need update --> if need download
					var currentVersion = new Version(Preferences.Get(banner.id+"_version","0.0.1"));
					var serverVersion = new Version(banner.version);
					if (banner.type == "html")
					{
						string bannerHtml;
						if(serverVersion!=currentVersion){
							using var client = new HttpClient();
        					var htmlString = await(await client.GetAsync(banner.link)).Content.ReadAsStringAsync();
							
							await Filewrite.saveDataByKeyTask("banner_html_"+banner.id,htmlString);
							bannerHtml = htmlString;
						}else{
							bannerHtml = await Filewrite.loadDataByKey("banner_html_"+banner.id,"");
						}
						banner.webViewSource = ThemeManager.GetBannerWebviewSource(ThemeManager.ProcessHtmlFile(bannerHtml));
					}
					else if (banner.type == "img")
					{
						if(serverVersion!=currentVersion){
							var data = await ImageService.DownloadImage(banner.link);
							ImageService.SaveToDisk("banner_image_"+banner.id,data);
						}
						banner.BannerImg = ImageService.GetFromDisk("banner_image_"+banner.id);
					}
					// This is recorded inside the loop for each banner, including types other than
					// html and img. Banners handled before an exception therefore keep their new
					// version.
					Preferences.Set(banner.id+"_version",banner.version);
				}
				banners.AddRange(webBanners);
				Banners = banners;
				UpdateBanners();
				completeLoading();
			}catch (Exception ev) {
				Console.WriteLine("BANNER ERROR "+ev);
				Diagnostics.ReportError(ev, null);
				completeLoading();
			}
		}
		#endregion
		#region --Methods--
		public void UpdateBanners()
		{
			var currentBanner = Preferences.Get("Banner", "Mountains");
			var bannersList = new List<Banner>();
			foreach (var banner in this.Banners)
			{
				if (banner.id == currentBanner)
				{
					banner.canSelect = false;
					// Other banners keep their canSelect value; only selected is reset to 0.
					banner.selected = 4;
				}
				else
				{
					banner.selected = 0;
				}
				bannersList.Add(banner);
			}
			// A new collection instance makes SetProperty see a changed reference and raise
			// PropertyChanged for Banners.
			Banners = new ObservableCollection<Banner>(bannersList);
		}
		#endregion
	}
}
