// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init and the platform services it installs:
// a headless Forms platform. Xamarin.Forms 5 runs without renderers once Device.PlatformServices,
// Device.Info, the idiom and the ISystemResourcesProvider and IDeserializer services are in place.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static Context Context { get; private set; }

        /// <summary>Installs the headless platform; runs on the UI thread, inside the activity's OnCreate.</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            UiThread ui = UiThread.Current ?? throw new InvalidOperationException("Forms.Init must run on the device's UI thread.");
            // DependencyService scans Device.GetAssemblies() once, at its first Get: the head's
            // assemblies (the app among them) are loaded now, so their [assembly: Dependency]
            // classes are found.
            foreach (AssemblyName name in activity.GetType().Assembly.GetReferencedAssemblies())
            {
                Assembly.Load(name);
            }
            Device.PlatformServices = new HeadlessPlatformServices(ui);
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(Screen.IsTablet ? TargetIdiom.Tablet : TargetIdiom.Phone);
            Ticker.SetDefault(null);
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
            DependencyService.Register<IDeserializer, HeadlessDeserializer>();
            Context = activity;
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The device's screen in device-independent pixels; the device sets it before the app starts.</summary>
    public static class Screen
    {
        public static double Width { get; set; } = 400;
        public static double Height { get; set; } = 800;

        /// <summary>As on Android: a screen whose smaller side is 600 dp or more is a tablet's.</summary>
        public static bool IsTablet => Math.Min(Width, Height) >= 600;
    }

    /// <summary>Opened addresses (Device.OpenUri) go here; the device shows them.</summary>
    public static class Launcher
    {
        public static event Action<string> UriOpened = delegate { };
        internal static void Open(Uri uri) => UriOpened(uri.ToString());
    }

    sealed class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly UiThread ui;

        public HeadlessPlatformServices(UiThread ui) { this.ui = ui; }

        public string RuntimePlatform => Device.Android;
        public bool IsInvokeRequired => !ui.IsCurrent;
        /// <summary>
        /// Android reports the system's light or dark mode, but this stub always answers Light.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            ui.PostDelayed(interval, () =>
            {
                if (callback())
                {
                    StartTimer(interval, callback);
                }
            });
        }

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>Android's sizes, in sp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await http.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Path.Combine(Path.GetTempPath(), "VelleVanDevice", "isolated"));

        /// <summary>
        /// Android starts a view intent for the address, but this stub only raises
        /// Launcher.UriOpened with it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Launcher.Open(uri);

        public void QuitApplication() { }

        /// <summary>No renderer measures anything: text takes about half its font size a letter, other views 40 x 40.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Android measures the native view through its renderer, but this stub estimates
            // instead. A Label "Hello" at size 14 gives 5 x 14 x 0.5 = 35 wide by 19.6 high, and
            // each side is then capped by its constraint.
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
            double fontSize = (view as Label)?.FontSize ?? (view as Button)?.FontSize ?? 14;
            var size = text == null ? new Size(40, 40) : new Size(text.Length * fontSize * 0.5, fontSize * 1.4);
            return new SizeRequest(new Size(Math.Min(size.Width, widthConstraint), Math.Min(size.Height, heightConstraint)));
        }
    }

    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo()
        {
            CurrentOrientation = Screen.Width > Screen.Height ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(Screen.Width * ScalingFactor, Screen.Height * ScalingFactor);
        public override Size ScaledScreenSize => new Size(Screen.Width, Screen.Height);
        /// <summary>
        /// Android reports the display's real density, but this stub fixes it at 2, so a 400 x 800
        /// screen has 800 x 1600 pixels.
        /// </summary>
        public override double ScalingFactor => 2;
    }

    /// <summary>Animation frames every 16 ms on the UI thread, while Forms wants them.</summary>
    sealed class HeadlessTicker : Ticker
    {
        bool enabled;

        protected override void EnableTimer()
        {
            if (enabled)
            {
                return;
            }
            enabled = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (enabled)
                {
                    SendSignals();
                }
                return enabled;
            });
        }

        protected override void DisableTimer()
        {
            enabled = false;
        }
    }

    /// <summary>Device.Styles (TitleStyle, BodyStyle, ...) as plain label styles.</summary>
    sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            foreach (string key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey, Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
            {
                // Android fills these styles from its theme's text appearances, such as size and
                // colour, but here each is an empty Label style.
                resources[key] = new Style(typeof(Label));
            }
            return resources;
        }
    }

    /// <summary>Application.Properties, kept for the life of the process.</summary>
    sealed class HeadlessDeserializer : IDeserializer
    {
        IDictionary<string, object> saved = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            // Android writes these properties to a file that survives restarts, but this stub
            // keeps only an in-memory copy.
            saved = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }

    /// <summary>The app's isolated storage (image cache) as a folder.</summary>
    sealed class FolderStorage : IIsolatedStorageFile
    {
        readonly string root;

        public FolderStorage(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
