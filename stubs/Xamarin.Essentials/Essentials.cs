// Stand-in for Xamarin.Essentials: only the members the app calls. Preferences and SecureStorage
// are kept in JSON files under FileSystem.AppDataDirectory; the browser shows its address on the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>$VELLEVAN_DATA, else a per-user folder.</summary>
        public static string AppDataDirectory
        {
            get
            {
                // Each read also creates the folder; Xamarin.Essentials instead returns the
                // platform's own app data folder and reads no environment variable.
                string dir = Environment.GetEnvironmentVariable("VELLEVAN_DATA");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VelleVan");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    /// <summary>A string-keyed store kept in one JSON file.</summary>
    class KeyFile
    {
        readonly string name;
        readonly object gate = new object();
        public KeyFile(string name) { this.name = name; }
        string Path => System.IO.Path.Combine(FileSystem.AppDataDirectory, name);

        Dictionary<string, string> Load()
        {
            return File.Exists(Path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path)) ?? new Dictionary<string, string>() : new Dictionary<string, string>();
        }

        public string Get(string key)
        {
            lock (gate) { return Load().TryGetValue(key, out string v) ? v : null; }
        }

        public void Set(string key, string value)
        {
            lock (gate)
            {
                var all = Load();
                all[key] = value;
                File.WriteAllText(Path, JsonConvert.SerializeObject(all));
            }
        }
    }

    public static class Preferences
    {
        static readonly KeyFile store = new KeyFile("preferences.json");
        public static string Get(string key, string defaultValue) => store.Get(key) ?? defaultValue;
        public static bool Get(string key, bool defaultValue) => bool.TryParse(store.Get(key), out bool v) ? v : defaultValue;
        public static void Set(string key, string value) => store.Set(key, value);
        public static void Set(string key, bool value) => store.Set(key, value.ToString());
        public static void Set(string key, DateTime value) => store.Set(key, value.ToBinary().ToString());
    }

    public static class SecureStorage
    {
        static readonly KeyFile store = new KeyFile("securestorage.json");
        public static Task<string> GetAsync(string key) => Task.FromResult(store.Get(key));
        /// <summary>
        /// Values are written to the JSON file as plain text, whereas Xamarin.Essentials encrypts
        /// them with the platform key store.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            store.Set(key, value);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        /// <summary>The device shows each opened address; it listens here.</summary>
        public static event Action<string> Opened = delegate { };
        /// <summary>
        /// launchMode is ignored here, while Xamarin.Essentials uses it to choose between an in-app
        /// and an external browser.
        /// </summary>
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Opened(uri);
            return Task.CompletedTask;
        }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        /// <summary>
        /// Fixed at Internet in this stub; Xamarin.Essentials reports the device's current access.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) { this.name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name;
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.Equals(b);
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => !a.Equals(b);
    }

    public static class MainThread
    {
        /// <summary>The device's UI thread is the Forms main thread.</summary>
        public static Task InvokeOnMainThreadAsync(Action action) => Xamarin.Forms.Device.InvokeOnMainThreadAsync(action);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Fixed at Android here; Xamarin.Essentials reports the platform that is actually running.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }
}
