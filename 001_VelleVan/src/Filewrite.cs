using VelleVan.Models;
using System;
using System.Threading.Tasks;
using System.IO;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Net;
using System.Collections.Generic;

namespace VelleVan{
    public static class Filewrite{
        static string documents = FileSystem.AppDataDirectory;
        public static bool initialized = false;
        /// <summary>
        /// Cookies are stored and read back against this one site, so cookies for other hosts are
        /// never saved.
        /// </summary>
        static readonly Uri cookieSite = new Uri(CMS.site);

        /// <summary>
        /// Plain JSON shape of a Cookie, since only these fields are written to and read from the
        /// cookie file.
        /// </summary>
        class StoredCookie
        {
            public string Name { get; set; }
            public string Value { get; set; }
            public string Path { get; set; }
            public string Domain { get; set; }
            public DateTime Expires { get; set; }
            public bool Secure { get; set; }
            public bool HttpOnly { get; set; }
        }

        public static void Init()
        {
            initialized = true;
            documents = FileSystem.AppDataDirectory;
        }

        static CookieContainer ReadCookieFile()
        {
            CookieContainer CookieJar = new CookieContainer();
            try
            {
                // A missing file throws here; callers check File.Exists first, and only JSON and
                // cookie errors are swallowed.
                List<StoredCookie> stored = JsonConvert.DeserializeObject<List<StoredCookie>>(File.ReadAllText(documents + "/ClientSessionCookies.dat"));
                if (stored != null)
                {
                    foreach (StoredCookie s in stored)
                    {
                        // A cookie the container rejects ends the loop, so the cookies after it
                        // are dropped while earlier ones stay.
                        CookieJar.Add(cookieSite, new Cookie(s.Name, s.Value, s.Path, s.Domain) { Expires = s.Expires, Secure = s.Secure, HttpOnly = s.HttpOnly });
                    }
                }
            }
            catch (JsonException) { }
            catch (CookieException) { }
            return CookieJar;
        }

        static void WriteCookieFile(CookieContainer CookieJar)
        {
            List<StoredCookie> stored = new List<StoredCookie>();
            if (CookieJar != null)
            {
                foreach (Cookie c in CookieJar.GetCookies(cookieSite))
                {
                    stored.Add(new StoredCookie { Name = c.Name, Value = c.Value, Path = c.Path, Domain = c.Domain, Expires = c.Expires, Secure = c.Secure, HttpOnly = c.HttpOnly });
                }
            }
            // A null container still writes an empty list, which overwrites any earlier session
            // cookies.
            File.WriteAllText(documents + "/ClientSessionCookies.dat", JsonConvert.SerializeObject(stored));
        }

        public static async Task<CookieContainer> LoadHTTPClient()
        {
            CookieContainer CookieJar = new CookieContainer();
            // Saved cookies are used only while LoggedIn is exactly "true"; otherwise an empty
            // container is returned.
            if (await loadDataByKey("LoggedIn") == "true" && File.Exists(documents + "/ClientSessionCookies.dat"))
            {
                // If the file doesn't exist, there are no cookies to load.
                CookieJar = ReadCookieFile();
            }
            return CookieJar;
        }

        public static void SaveHTTPClient(CookieContainer CookieJar) // This function converts CookieContainers to Dat files, which can be loaded with LoadHTTPClient().
        {
            // Creates a file, or opens it, allowing data to be written. It then saves the correct cookies from that domain into the file.
            WriteCookieFile(CookieJar);
        }
        // This function takes in a CookieContainer, and writes a file. 

        //Saving data by key
        public static async void saveDataByKey(string key, string value){ await saveDataByKeyTask(key, value); }
        /// <summary>
        /// Every failure is swallowed, so a caller cannot tell whether the value was saved.
        /// </summary>
        public static async Task saveDataByKeyTask(string key, string value){
            try{
                var database = await DataWrite.Instance;
                // editTime records the local time of each save.
                DataItem keydata = new DataItem { Key = key, Value = value, editTime = DateTime.Now };
                await database.SaveItemAsync(keydata);
            }
            catch (Exception e){}
        }

        //Loading data by key. If no data is found, def is returned.
        public static async Task<string> loadDataByKey(string key, string def = ""){
            var database = await DataWrite.Instance;
            var value = await database.GetItemByKeyAsync(key);
            return value != null ? value.Value : def; //Return either the value if it isn't null, or the fallback in def
        }

        public static async Task<List<Cookie>> GetCookiesAsync(){
            List<Cookie> all_cookies = new List<Cookie>();
            // Returns null rather than an empty list when logged out or when no cookie file
            // exists, so callers must check for null.
            if (await loadDataByKey("LoggedIn") == "true" && File.Exists(documents + "/ClientSessionCookies.dat"))
            {
                // If the file doesn't exist, there are no cookies to load.
                CookieContainer CookieJar = ReadCookieFile();

                foreach (Cookie c in CookieJar.GetCookies(cookieSite)){
                    all_cookies.Add(c);
                }
                return all_cookies;
            }
            return null;
        }
    }
}
