/*
 * Holds one banner's serialized fields (id through isLocal) plus UI-only state marked JsonIgnore,
 * and works out from type which view applies. Only BannerImg raises PropertyChanged, so bindings
 * see later changes to it but not to the other properties.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace VelleVan
{
	public class Banner : INotifyPropertyChanged
	{
		[JsonIgnore]
		ImageSource _BannerImg;

		public string id { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public string type { get; set; }
		public string version { get; set; }
		public string link { get; set; }
		public bool isLocal { get; set; }

		[JsonIgnore]
		public bool enableWeb { get { return this.type != "img" && this.type != "house"; } set { } }
		[JsonIgnore]
		public bool enableImg { get { return this.type == "img" || this.type == "house"; } set { } }
		[JsonIgnore]
		public Color primaryColor { get { return MainProgram.housePrimaryColor(); } set { } }
		[JsonIgnore]
		public Color secondaryColor { get { return MainProgram.houseSecondaryColor(); } set { } }

		[JsonIgnore]
		public bool canSelect { get; set; }
		[JsonIgnore]
		public int selected { get; set; }
		[JsonIgnore]
		public WebViewSource webViewSource { get; set; }
		[JsonIgnore]
		public ImageSource BannerImg
		{
			get { return _BannerImg; }
			set
			{
				// Assigning the same image again raises no event.
				if (_BannerImg != value)
				{
					_BannerImg = value;
					NotifyPropertyChanged();
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
