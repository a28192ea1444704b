/*
 * Wraps every call to the CMS.endpoint server in static methods that share one HttpClient. Most
 * requests go through SendRequest, which attaches the token that GetUserToken saved to
 * Preferences. Many methods turn failures into fallback values, such as empty lists, null, 0,
 * "false" or error text, so callers must check results rather than catch exceptions. Theme data is
 * written to Filewrite keys, and looked-up teacher names are kept in an in-memory cache.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using VelleVan.Dev.Models;
using VelleVan.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static VelleVan.Diagnostics;
using Event = VelleVan.Dev.Models.Event;
using Theme = VelleVan.Dev.Models.Theme;

namespace VelleVan
{
    public static class HttpManager
    {
        /// <summary>
        /// Built once in the static constructor from a handler supplied by the platform-specific
        /// IMyOwnNetService, and reused by every request in this class.
        /// </summary>
        public static HttpClient client;
        /// <summary>
        /// Shortname-to-fullname lookups for the life of the process. Only non-empty answers are
        /// stored.
        /// </summary>
        public static Dictionary<string, string> FullnameCacheByShortname;

        static HttpManager()
        {
            client = new HttpClient(DependencyService.Get<IMyOwnNetService>().GetHttpClientHandler());
            FullnameCacheByShortname = new Dictionary<string, string>();
        }

        /// <summary>
        /// Exchanges an sid and a base64 token for a session token. A response body of exactly 40
        /// characters is taken as the token and saved to Preferences along with the current time.
        /// Any other body returns false. Network exceptions are not caught here.
        /// </summary>
        public static async Task<bool> GetUserToken(string sid, string base64token)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add("sid", sid);
            postData.Add("base64token", base64token);

            FormUrlEncodedContent content = new FormUrlEncodedContent(postData);

            HttpResponseMessage response = await client.PostAsync(CMS.endpoint + "/endpoint/verify", content);

            string token = await response.Content.ReadAsStringAsync();
            if (token.Length == 40)
            {
                Preferences.Set("token", token);
                Preferences.Set("token_date", DateTime.Now);
                return true;
            }
            return false;
        }

        public static async Task<List<Banner>> GetUserBanners(string userID)
        {
            try
            {
                // The user ID is sent with an "s" in front, so "123" is posted as "s123".
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, CMS.endpoint + "/today/v2/banner/byuser");

                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("userid", "s" + userID);

                message.Content = new FormUrlEncodedContent(postData);

                HttpResponseMessage response = await SendRequest(message);
                return JsonConvert.DeserializeObject<List<Banner>>(await response.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException)
            {
                return new List<Banner>();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return new List<Banner>(); 
            }
        }

        /// <summary>
        /// Returns null on bad JSON, request errors or anything else, so callers must handle a
        /// missing banner.
        /// </summary>
        public static async Task<Banner> GetBanner(string bannerId)
        {
            try
            {
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, CMS.endpoint + "/today/v2/banner/byid?bannerId=" + bannerId);
                HttpResponseMessage response = await SendRequest(message);
                return JsonConvert.DeserializeObject<Banner>(await response.Content.ReadAsStringAsync());
            } catch (JsonException)
            {
                return null;
            } catch (HttpRequestException)
            {
                return null;
            } catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        /// <summary>
        /// Refreshes the stored theme settings from the server and returns nothing. Bodies of five
        /// characters or fewer, such as "null" or "false", count as no theme. In that case, and on
        /// any exception, the code writes OnlineSkin "false" and Theme "default". A parsed theme
        /// stores its two accents and its id as the Theme key.
        /// </summary>
        public static async Task GetUserTheme()
        {
            try
            {
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, CMS.endpoint + "/today/v2/theme");

                HttpResponseMessage response = await SendRequest(message);
                string val = await response.Content.ReadAsStringAsync();
                if (val.Length <= 5)
                {
                    await Filewrite.saveDataByKeyTask("OnlineSkin", "false");
                    await Filewrite.saveDataByKeyTask("Theme", "default");
                    return;
                }
                Theme theme = JsonConvert.DeserializeObject<Theme>(val);

                if (theme != null)
                {
                    await Filewrite.saveDataByKeyTask("OnlineSkin", "true");
                    await Filewrite.saveDataByKeyTask("PrimaryAccent", theme.PrimaryAccent);
                    await Filewrite.saveDataByKeyTask("SecondaryAccent", theme.SecondaryAccent);
                    await Filewrite.saveDataByKeyTask("Theme", theme.id);
                } else
                {
                    await Filewrite.saveDataByKeyTask("Theme", "default");
                    await Filewrite.saveDataByKeyTask("OnlineSkin", "false");
                }
            }
            catch (Exception)
            {
                await Filewrite.saveDataByKeyTask("Theme", "default");
                await Filewrite.saveDataByKeyTask("OnlineSkin", "false");
            }
        }

        /// <summary>
        /// JSON that can't be read gives an empty list without reporting. Other errors are passed
        /// to ReportError before the same empty list is returned.
        /// </summary>
        public static async Task<List<Theme>> GetUserThemes()
        {
            try
            {
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, CMS.endpoint + "/today/v2/themes");

                HttpResponseMessage response = await SendRequest(message);
                return JsonConvert.DeserializeObject<List<Theme>>(await response.Content.ReadAsStringAsync());
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return new List<Theme>();
            }
            catch (Exception e)
            {
                ReportError(e);
                return new List<Theme>();
            }
        }

        public static async Task<List<Event>> GetEvents()
        {
            try
            {
                // Uses the client directly, so this request carries no token header.
                HttpResponseMessage response = await client.GetAsync(CMS.endpoint + "/today/events");
                return JsonConvert.DeserializeObject<List<Event>>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                ReportError(e);
                return new List<Event>();
            }
        }

        /// <summary>
        /// Returns the body on success, otherwise "Error " followed by the exception message.
        /// Offline mode is switched on only when the message text matches exactly.
        /// </summary>
        public static async Task<string> Version()
        {
            string url = $"{CMS.endpoint}/today/version";
            try
            {
                HttpResponseMessage response = await client.GetAsync(url);
                return response.Content.ReadAsStringAsync().Result;
            } catch(Exception e)
            {
                if (e.Message == "The Internet connection appears to be offline.")
                {
                    MainProgram.isOffline = true;
                    MainProgram.mainPage.Notification("No Internet, Offline Mode");
                }
                return "Error " + e.Message;
            }
        }

        /// <summary>
        /// Answers from the cache when it can. An empty answer isn't cached, so the same shortname
        /// is asked for again next time. Any exception gives "".
        /// </summary>
        public static async Task<string> GetFullnameByShortname(string shortname)
        {
            if(FullnameCacheByShortname.ContainsKey(shortname))
                return FullnameCacheByShortname[shortname];
            try
            {
                Dictionary<string, string> postData = new Dictionary<string, string>()
                {
                       { "shortname", shortname }
                };

                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, CMS.endpoint + "/today/teachers/fullname/by_short");
                // Adds the token header by hand because this request is sent with client.SendAsync
                // and not through SendRequest.
                request.Headers.Add("VelleVan-Token", Preferences.Get("token", ""));
                request.Content = new FormUrlEncodedContent(postData);

                HttpResponseMessage response = await client.SendAsync(request);
                string res = await response.Content.ReadAsStringAsync();
                if (res != "")
                    FullnameCacheByShortname[shortname] = res;
                return res;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// async void: the change to session.teacher lands only after the lookup finishes, and
        /// callers can't await it. If no full name comes back, the shortname is kept.
        /// </summary>
        public static async void SwitchToFullnameAsync(Session session)
        {
            string shortname = session.teacher;
            string res = await GetFullnameByShortname(shortname);
            if (res == "")
                res = shortname;
            session.teacher = res;
        }

        /// <summary>
        /// No try block: network errors reach the caller. On success the raw response body is
        /// returned.
        /// </summary>
        public static async Task<string> SendThemeChange(string theme)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>()
            {
                   { "theme", theme }
            };

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, CMS.endpoint + "/today/v2/theme/switch");
            request.Content = new FormUrlEncodedContent(postData);
            HttpResponseMessage response = await SendRequest(request);
            return await response.Content.ReadAsStringAsync();
        }

        public static async Task<List<Flower>> GetFlowers(string theme)
        {
            // The stored Username is sent as the sid query value. Errors are not caught, and a
            // body that deserializes to null gives an empty list.
            string username = await Filewrite.loadDataByKey("Username", "");
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, CMS.endpoint + "/today/v2/flowers?sid=" + username);
            HttpResponseMessage response = await SendRequest(request);

            string json = await response.Content.ReadAsStringAsync();
            List<Flower> flowers = JsonConvert.DeserializeObject<List<Flower>>(json);

            if (flowers != null)
                return flowers;
            else
                return new List<Flower>();
        }

        /// <summary>
        /// int.TryParse leaves 0 for text that isn't a number, so "3" gives 3 and "abc" gives 0.
        /// Exceptions also give 0.
        /// </summary>
        public static async Task<int> GetChristmasGiftsCount()
        {
            try
            {
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, CMS.endpoint + "/today/v2/christmas/giftcount");

                HttpResponseMessage response = await SendRequest(message);
                string val = await response.Content.ReadAsStringAsync();
                int i = 0;
                int.TryParse(val, out i);
                return i;

            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return 0;
            }
            catch (Exception e)
            {
                ReportError(e);
                return 0;
            }
        }

        public static async Task<List<ChristmasGift>> GetChristmasGifts()
        {
            try
            {
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, CMS.endpoint + "/today/v2/christmas/gifts");

                HttpResponseMessage response = await SendRequest(message);
                return JsonConvert.DeserializeObject<List<ChristmasGift>>(await response.Content.ReadAsStringAsync());
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return new List<ChristmasGift>();
            }
            catch (Exception e)
            {
                ReportError(e);
                return new List<ChristmasGift>();
            }
        }

        public static async Task<int> GetChristmasGiftCanSend()
        {
            try
            {
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, CMS.endpoint + "/today/v2/christmas/canSend");

                HttpResponseMessage response = await SendRequest(message);
                string val = await response.Content.ReadAsStringAsync();
                int i = 0;
                int.TryParse(val, out i);
                return i;
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return 0;
            }
            catch (Exception e)
            {
                ReportError(e);
                return 0;
            }
        }

        /// <summary>
        /// Returns the server's body unchanged, or the text "false" when the request or anything
        /// else throws.
        /// </summary>
        public static async Task<string> SendChristmasGift(string recipient, string message)
        {
            try
            {
                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("recipient", recipient);
                postData.Add("message", message);

                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, CMS.endpoint + "/today/v2/christmas/send");
                request.Content = new FormUrlEncodedContent(postData);
                HttpResponseMessage response = await SendRequest(request);
                return await response.Content.ReadAsStringAsync();
            }
            catch (HttpRequestException)
            {
                return "false";
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return "false";
            }
        }

        /// <summary>
        /// Sets the token header on the request and sends it. If no token is saved the header value
        /// is "", so the request still goes out.
        /// </summary>
        private static async Task<HttpResponseMessage> SendRequest(HttpRequestMessage request)
        {
            request.Headers.Add("VelleVan-Token", Preferences.Get("token",""));
            return await client.SendAsync(request);
        }

        /// <summary>
        /// Sends the stored Username as sid, without the token header. Failures return text that
        /// starts with "error" and includes the exception.
        /// </summary>
        public static async Task<string> IsCapabilitiesEnabled()
        {
            try
            {
                string username = await Filewrite.loadDataByKey("Username", "");
                HttpResponseMessage response = await client.GetAsync(CMS.endpoint + "/today/capabilities/enabled?sid=" + username);
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception e)
            {
                ReportError(e);
                return String.Format("error {0}", e);
            }
        }

        public static async Task<string> SendLeaveEmail(LeaveEmail email)
        {
            try
            {
                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("sid", email.sid);
                postData.Add("name", email.name);
                postData.Add("sirname", email.sirname);
                // The day is sent as four-digit year, month and day joined by hyphens, and the
                // duration as its ToString text.
                postData.Add("day", email.day.ToString("yyyy-MM-dd"));
                postData.Add("duration", email.duration.ToString());

                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, CMS.endpoint + "/today/v2/leave/email");
                request.Content = new FormUrlEncodedContent(postData);
                HttpResponseMessage response = await SendRequest(request);
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception e)
            {
                ReportError(e);
                return "Sent Failed";
            }
        }

        public static async Task<string> RequestSigning(string signature)
        {
            try
            {
                // The flag is set to false just before it is tested, so the AES branch below is
                // the one taken.
                KeyStore.developerMode = false;
                if (KeyStore.developerMode)
                {
                    var postData = new Dictionary<string, string>()
                   {
                       { "signature", signature },
                       { "key", KeyStore.developerKey }
                   };

                    HttpResponseMessage response = await client.PostAsync($"{CMS.endpoint}/today/v2/developer/sign", new FormUrlEncodedContent(postData));
                    return await response.Content.ReadAsStringAsync();
                }
                else
                {
                    // Each byte of the decoded KeyStore.key is reduced by its index modulo 10.
                    // Byte 3 loses 3, and byte 12 loses 2. Byte arithmetic wraps, so 1 minus 3
                    // gives 254.
                    byte[] bytes = Convert.FromBase64String(KeyStore.key);
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        bytes[i] -= (byte)(i % 10);
                    }

                    string BASE = Encoding.UTF8.GetString(bytes);

                    // The AES key is the UTC day plus month, then BASE, then month times day. With
                    // day 5 and month 3 it is "8" + BASE + "15", so the key changes from day to
                    // day.
                    string key = (DateTime.UtcNow.Day + DateTime.UtcNow.Month).ToString() + BASE + (DateTime.UtcNow.Month * DateTime.UtcNow.Day).ToString();
                    byte[] enc = Encryptor.AES_Encrypt(Encoding.UTF8.GetBytes(signature), Encoding.UTF8.GetBytes(key));

                    var postData = new Dictionary<string, string>()
                    {
                       { "signature", Convert.ToBase64String(enc) }
                    };

                    HttpResponseMessage response = await client.PostAsync($"{CMS.endpoint}/today/v2/sign", new FormUrlEncodedContent(postData));
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception e)
            {
                ReportError(e);
                return e.Message ?? "";
            }
        }
    }
}
