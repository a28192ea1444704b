/*
 * Account screen and its view model. The page creates an AccountPageViewModel, passing itself in,
 * and sets it as the binding context before InitializeComponent, so the bindings in the markup
 * find the model from the start. The view model copies the app version and profile fields from
 * MainProgram once, picks a house badge image, then loads a stored "cp" value in the background to
 * set CpVisible. Its logout command calls MainProgram, while settings and more call back into the
 * page, which pushes pages; the other handlers push pages directly.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.ComponentModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System.Windows.Input;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using Todoist.Net.Models;

namespace VelleVan
{
    public partial class AccountPage : ContentPage
    {
        public AccountPage() {
            BindingContext = new AccountPageViewModel(this);
            InitializeComponent();
            if (Device.RuntimePlatform == Device.iOS)
                Padding = new Thickness(0, 20, 0, 0);
        }

        /// <summary>
        /// Being async void, callers cannot await it, so the push may still be running when More
        /// returns.
        /// </summary>
        public async void More()
        {
            await Navigation.PushAsync(new MorePage());
        }

        public async void Settings()
        {
            await Navigation.PushAsync(new SettingsPage());
        }

        /// <summary>
        /// PushAsync is not awaited here, so this handler returns before navigation finishes.
        /// </summary>
        void Banner(object sender, EventArgs e)
        {
            Navigation.PushAsync(new BannerCustomizationPage());
        }

        void Themes(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ThemesPage());
        }

        void Christmas(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ChristmasGiftsReceivePage());
        }
    }
    public class AccountPageViewModel : BasePageViewModel, INotifyPropertyChanged {

        /// <summary>
        /// Kept so the settings and more commands can navigate through the page's own Navigation.
        /// </summary>
        public AccountPage accountPage;

        /// <summary>
        /// Starts false, so anything bound to CpVisible stays hidden until Update's load completes.
        /// </summary>
        private bool _cp_visible = false;


        #region Command
        public ICommand logout { get; private set; }
        public ICommand settings { get; private set; }
        public ICommand more { get; private set; }
        #endregion


        #region Binding
        /// <summary>
        /// The fallback badge, which stays in place when no image is embedded for the profile's
        /// house.
        /// </summary>
        ImageSource _badge = ImageSource.FromResource("VelleVan.Images.House.water.png", typeof(AccountPageViewModel).GetTypeInfo().Assembly);
        string _name = "";
        string _version = "";
        string _number = "";
        string _class = "";
        string _house = "";
        #endregion

        /// <summary>
        /// Profile values are read once here, so later changes to MainProgram.Profile do not show
        /// until a new view model is built.
        /// </summary>
        public AccountPageViewModel(AccountPage page) {
            accountPage = page;
            logout = new Command(() => {
                Logout();
            });
            settings = new Command(() => {
                Settings();
            });
            more = new Command(() => {
                More();
            });

            Version = MainProgram.appVersion;
            Name = MainProgram.Profile.Name;
            Number = MainProgram.Profile.Number;
            Class = MainProgram.Profile.Class;
            House = MainProgram.Profile.House;

            // The resource name comes from the lowercased house, e.g. "Water" gives
            // "VelleVan.Images.House.water.png". Badge keeps the water image unless that resource
            // is embedded.
            ImageSource ims = ImageSource.FromResource("VelleVan.Images.House." + House.ToLower() + ".png", typeof(AccountPageViewModel).GetTypeInfo().Assembly);
            // GetManifestResourceInfo returns null when no resource has that name, so a house
            // whose lowercased name has no png keeps the water badge.
            if (typeof(AccountPageViewModel).GetTypeInfo().Assembly.GetManifestResourceInfo("VelleVan.Images.House." + House.ToLower() + ".png") != null) {
                Badge = ims;
            }
            // This call is not awaited, so the constructor returns before CpVisible is set.
            Update();
        }
        public async void Update() {
            // CpVisible becomes false only when the loaded value equals "single", and true for any
            // other string.
            CpVisible = (await Filewrite.loadDataByKey("cp", "single")!="single");
        }

        public void Logout() {
            MainProgram.Logout();
        }
        /// <summary>
        /// The command goes back to the page, because navigation needs the page's Navigation
        /// object.
        /// </summary>
        public void Settings() {
            accountPage.Settings();
        }
        public void More() {
            accountPage.More();
        }
        /// <summary>
        /// Each setter passes nameof of its own property to SetProperty, so the name it notifies
        /// always matches the property that bindings use.
        /// </summary>
        public ImageSource Badge {
            get {
                return _badge;
            }
            set {
                SetProperty(ref _badge, value, nameof(Badge));
            }
        }
        public String Name {
            get {
                return _name;
            }
            set {
                SetProperty(ref _name, value, nameof(Name));
            }
        }
        public String Version {
            get {
                return _version;
            }
            set {
                SetProperty(ref _version, value, nameof(Version));
            }
        }
        public bool CpVisible {
            get {
                return _cp_visible;
            }
            set {
                SetProperty(ref _cp_visible, value, nameof(CpVisible));
            }
        }
        public String Number {
            get {
                return _number;
            }
            set {
                SetProperty(ref _number, value, nameof(Number));
            }
        }
        public String Class {
            get {
                return _class;
            }
            set {
                SetProperty(ref _class, value, nameof(Class));
            }
        }
        public String House {
            get {
                return _house;
            }
            set {
                SetProperty(ref _house, value, nameof(House));
            }
        }
    }
}
