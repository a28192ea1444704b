/*
 * Signs one student account in to a school web portal and turns the portal's HTML pages and JSON
 * replies into the app's model objects. Login builds a shared HttpClient around a cookie container
 * that is loaded from and saved back through Filewrite, and it stores the user ID and password in
 * static fields. Most fetch methods first call VerifyLoginState. That method re-checks the session
 * at most once a minute and logs in again when the home page stops answering 200. Most fetchers
 * retry by calling themselves with a smaller counter after a cancellation or timeout, report other
 * exceptions through Diagnostics, and return an empty or null result. Several also cache their
 * result by key through Filewrite, or publish it on MainProgram with a refresh notification.
 */
using HtmlAgilityPack;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelleVan.Models;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Forms9Patch;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace VelleVan
{
    /// <summary>
    /// All state is static, so every caller shares one login session. The fetchers that go through
    /// VerifyLoginState return early until Login has set LoggedIn, and until then client and userID
    /// have not been set.
    /// </summary>
    public static class CMS
    {
        /// <summary>
        /// Login replaces this with a new instance each time. The client carries the stored cookie
        /// container, a User-Agent header and a 10-second timeout, and it does not follow
        /// redirects, so a 3xx answer reaches the caller as its own status code.
        /// </summary>
        public static HttpClient client;

        /// <summary>
        /// The school portal's address and the app backend's, without a trailing slash; the
        /// environment variables VELLEVAN_SITE and VELLEVAN_ENDPOINT point them elsewhere.
        /// </summary>
        public static string site = Environment.GetEnvironmentVariable("VELLEVAN_SITE") ?? "https://www.school-cms.example";
        public static string endpoint = Environment.GetEnvironmentVariable("VELLEVAN_ENDPOINT") ?? "https://api.velle-van.example";

        /// <summary>
        /// Login sets this before it sends any request. Its first character selects the account
        /// kind, and the timetable and course calls post Substring(1) of it as 'sid'.
        /// </summary>
        public static string userID;
        /// <summary>
        /// VerifyLoginState passes this back to Login when the home page check fails or throws, so
        /// the password stays available for the whole session.
        /// </summary>
        public static string passwordRaw;

        /// <summary>
        /// It starts ten days in the past, so the first VerifyLoginState call that gets past the
        /// offline and LoggedIn tests sends a request instead of taking the one-minute shortcut.
        /// </summary>
        private static DateTime LastLogin = DateTime.Now.AddDays(-10);
        private static RegexOptions options = RegexOptions.None;
        /// <summary>
        /// Matches runs of two or more space characters only. Tabs and newlines are not matched,
        /// unlike the \s pattern in ScrubHtml.
        /// </summary>
        private static Regex regex = new Regex("[ ]{2,}", options);

        /// <summary>
        /// Only a successful cookie or password login in Login sets this to true. While it is
        /// false, VerifyLoginState returns false, so every guarded fetch returns its empty result.
        /// </summary>
        public static bool LoggedIn = false;

        /// <summary>
        /// Returns a string whose first three characters are a status code and whose remainder is a
        /// message: 100 on success, 410 to 413 or 400 for rejected input, 010 for a refused login,
        /// 800 for a timeout, and 900 with the exception text for any other failure.
        /// VerifyLoginState reads only Substring(0, 3). With forgetCookie false, Login first tests
        /// the stored cookies against the user's home page and skips the password exchange when
        /// that page answers 200.
        /// </summary>
        public static async Task<string> Login(string _userid, string _password, bool forgetCookie = false)
        {
            try
            {
                // The user ID is checked before the password, so when both are empty the result is
                // 410. A null argument throws NullReferenceException here, and it comes back as a
                // 900 string.
                if (_userid.Length < 1)
                {
                    return "410No Username";
                }
                if (_password.Length < 1)
                {
                    return "400No Password";
                }
                // Only IDs that start with a lowercase 's' continue. An ID starting with 'p' gives
                // 411 and one starting with 't' gives 412, and anything else gives 413, including
                // an uppercase 'S'. These returns happen before userID and passwordRaw are
                // assigned, so a rejected attempt leaves the previous credentials in place.
                switch (_userid[0])
                {
                    case 's': //Student user
                        break;
                    case 'p': //Parent user
                        return "411暂不支持家长账号登陆";
                    case 't': //Teacher user
                        return "412Teacher login is currently not supported";
                    default:
                        return "413Invalid Username";
                }

                userID = _userid;
                passwordRaw = _password;

                // BaseAddress is set here, but every request below still passes a full URL built
                // from site.
                var baseAddress = new Uri(site + "/login/");

                // The same container object is written back through Filewrite.SaveHTTPClient after
                // a successful login, so cookies the server sets during this call are saved with
                // it.
                var cookieContainer = await Filewrite.LoadHTTPClient();
                // The handler comes from the platform's IMyOwnNetService implementation through
                // DependencyService. Login then overrides its cookie and redirect settings.
                var handler = DependencyService.Get<IMyOwnNetService>().GetHttpClientHandler();

                handler.CookieContainer = cookieContainer;
                //Enable Keep Cookies
                handler.UseCookies = true;
                // Because redirects are not followed, any 3xx answer is returned as it is. The 200
                // checks below therefore see the redirect status, not the page it points to.
                handler.AllowAutoRedirect = false;

                // Every later fetch uses this new client, because it replaces the static field.
                client = new HttpClient(handler)
                {
                    BaseAddress = baseAddress
                };

                var retry = true;

                // Adding the User-Agent header throws FormatException when the string is not a
                // valid header value. The loop then repeats with the plain form.
                var userAgent = UserAgentHelper.GetUserAgent();
                // retry is cleared at the start of each pass, so an Add that does not throw ends
                // the loop. Only a FormatException from Add starts another pass with the plain
                // form.
                while (retry)
                {
                    retry = false;
                    try
                    {
                        client.DefaultRequestHeaders.Add("User-Agent", userAgent);
                    }
                    catch (FormatException)
                    {
                        retry = true;
                        userAgent = UserAgentHelper.GetUserAgent(true);
                    }

                }
                // When a request runs past 10 seconds, it throws TaskCanceledException. The
                // fetchers treat that as a retryable failure, and Login maps it to 800.
                client.Timeout = TimeSpan.FromSeconds(10);
                client.DefaultRequestHeaders.Connection.Add("keep-alive");

                // The cookie test costs one GET. Any status other than 200 falls through to the
                // full password login, which uses the same client and container.
                if (forgetCookie == false)
                {
                    HttpResponseMessage homePageResponse = await client.GetAsync(site + "/user/" + userID + "/");
                    if (homePageResponse.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // Saving here keeps any cookie refreshed by that GET. LastLogin is not
                        // updated on this path, so the next VerifyLoginState call sends its own
                        // check request.
                        Filewrite.SaveHTTPClient(cookieContainer);
                        LoggedIn = true;
                        return "100CookieSession";
                    }
                }

                // The portal first returns a salt for this user as JSON, which is read into
                // Encryption. The body is plain text 'psid=<id>', not form-encoded.
                var encryptionDigest =
                    JsonConvert.DeserializeObject<Encryption>(await(await client.PostAsync(site + "/user/encryption/",
                        new StringContent("psid=" + userID))).Content.ReadAsStringAsync());
                var hashPassword = "";
                // The password sent is the salt followed by the uppercase hexadecimal MD5 of the
                // salt plus the raw password. For salt "ab" and password "x", the MD5 of "abx" is
                // written as 32 hex digits with the dashes removed, and "ab" is put in front.
                using (var md5Hash = MD5.Create())
                {
                    var input = encryptionDigest.salt + passwordRaw;
                    var bytes = Encoding.UTF8.GetBytes(input);
                    var data = md5Hash.ComputeHash(bytes);
                    hashPassword = encryptionDigest.salt + BitConverter.ToString(data).Replace("-", string.Empty).ToUpper();
                }

                // The signed text is the user ID followed by the Unix time in seconds. The same
                // timestamp string goes into the form, so the two match: for user "s123" at time
                // 1000, the signed text is "s1231000" and the form's timestamp is "1000".
                var timestampint = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                var timestamp = timestampint.ToString();
                var signature = await HttpManager.RequestSigning(userID + timestamp);

                var pairs = new Dictionary<string, string>
                {
                    {"timestamp", timestamp},
                    {"signature", signature},
                    {"psid", userID},
                    {"passwd", hashPassword }
                };
                var request = new HttpRequestMessage
                {
                    RequestUri = new Uri(site + "/user/interface/app/login_authentication/"),
                    Method = HttpMethod.Post,
                    Content = new FormUrlEncodedContent(pairs)
                };
                // The reply status is not checked. Success is judged only by the length of the
                // body.
                var respBody = await(await client.SendAsync(request)).Content.ReadAsStringAsync();
                // A body of exactly 175 characters counts as success. That body is Base64-encoded
                // and passed with the user ID to HttpManager.GetUserToken, and only then is the
                // session marked as logged in and its cookies saved.
                if (respBody.Length == 175)
                {
                    var base64token = Convert.ToBase64String(Encoding.UTF8.GetBytes(respBody));
                    await HttpManager.GetUserToken(userID, base64token);
                    LoggedIn = true;
                    Filewrite.SaveHTTPClient(cookieContainer);
                    // Only a successful password login resets LastLogin here, which gives
                    // VerifyLoginState a one-minute window without requests.
                    LastLogin = DateTime.Now;
                    return "100Login Success";
                }
                // Any other body is returned after the prefix 010. When the body mentions
                // "signature" in any letter case, the computed signature is returned in its place.
                if (respBody.ToLower().Contains("signature")) return "010" + signature;
                return "010" + respBody;
            }
            catch (OperationCanceledException)
            {
                // The HttpClient timeout surfaces as TaskCanceledException, which derives from
                // OperationCanceledException, so it becomes 800 without an error report.
                return "800Internet Connectivity";
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                // Other failures are reported, then returned as 900 followed by the exception's
                // full ToString text, stack trace included.
                return "900" + e;
            }
        }

        private static async Task AuthorizeLegacy(string sid, string password)
        {
        }

        /// <summary>
        /// 获取课表
        /// </summary>
        public static async Task GetTimetable(int i = 3)
        {
            // i is the retry budget: a cancellation or a timeout calls this method again with i -
            // 1, and the call with i = 0 returns at once, so the default gives three attempts.
            // VerifyLoginState runs again at the start of every attempt, including the last one.
            var verify = await VerifyLoginState();
            if (!verify || i <= 0) return;
            try
            {
                // The posted 'sid' is the user ID without its first letter, so "s123" is sent as
                // "123".
                Dictionary<string, string> values = new Dictionary<string, string>
                {
                    { "sid", userID.Substring(1)},
                };
                // The school year is named by the calendar year in which it starts. January to
                // July belong to the previous year, and August onwards to the current year, so in
                // March of year N the request asks for N - 1.
                int year = DateTime.Now.Year;
                if (DateTime.Now.Month < 8) year--;
                values.Add("theyear", year.ToString());

                var response = await client.PostAsync(site + "/user/getstudentcourse/", new FormUrlEncodedContent(values));
                var str = await response.Content.ReadAsStringAsync();
                // ParseTimetable returns null when the JSON cannot be read. That null is assigned
                // and cached here as well, and GetProcessedTimetable checks for it before merging.
                MainProgram.TimetableDay = await ParseTimetable(str);
                Filewrite.saveDataByKey("Timetable", JsonConvert.SerializeObject(MainProgram.TimetableDay));
            }
            catch (TaskCanceledException)
            {
                await GetTimetable(i - 1);
                return;
            }
            catch (TimeoutException)
            {
                await GetTimetable(i - 1);
                return;
            }
            catch (Exception e)
            {
                // Other exceptions are reported, and both MainProgram.TimetableDay and the cache
                // keep their previous values.
                VelleVan.Diagnostics.ReportError(e);
            }
        }

        /// <summary>
        /// This method has no retry and no login check of its own. FetchMorningRegistration catches
        /// every exception and returns whatever it collected, so an empty or partial dictionary
        /// still overwrites both MainProgram.MorningRegistration and the cache.
        /// </summary>
        public static async Task GetMorningRegistration()
        {
            MainProgram.MorningRegistration = await FetchMorningRegistration();
            Filewrite.saveDataByKey("MorningRegistration", JsonConvert.SerializeObject(MainProgram.MorningRegistration));
        }

        public static async Task GetProcessedTimetable()
        {
            // The two downloads run at the same time, and each goes through VerifyLoginState.
            // Task.WhenAll waits for both before the merge reads MainProgram.TimetableDay and
            // MorningRegistration.
            await Task.WhenAll(new List<Task>()
            {
                GetTimetable(), GetMorningRegistration()
            });
            // Without a timetable there is nothing to merge into.
            if (MainProgram.TimetableDay == null) return;
            // The keys are the day indexes 0 to 4, as ParseTimetable creates them. Registrations
            // are merged into these same days.
            MainProgram.ProcessedTimetableDay = new Dictionary<int, Day>(MainProgram.TimetableDay);
            // Each registration goes in before the first session that starts strictly later. A
            // session with the same start time does not count as later, so the registration lands
            // after it.
            foreach (var item in MainProgram.MorningRegistration)
            {
                // A registration whose day (e.g. -1) is not in the timetable is left out.
                if (!MainProgram.ProcessedTimetableDay.ContainsKey(item.Key)) continue;
                List<Session> subjs = MainProgram.ProcessedTimetableDay[item.Key].allSession;
                // insertIndex keeps 0 when no session starts later. For sessions at 08:10 and
                // 08:50 and a registration at 08:00, the first session already starts later, so
                // index 0 is chosen.
                int insertIndex = 0;
                for (int i = 0; i < subjs.Count; i++)
                {
                    if (subjs[i].startTime > item.Value.startTime)
                    {
                        insertIndex = i;
                        break;
                    }
                }

                MainProgram.ProcessedTimetableDay[item.Key].allSession.Insert(insertIndex, item.Value);

                // The same search runs again on activeSession. Its contents can differ from
                // allSession, because an alternative session may sit in one list and not the
                // other, so the insert position can differ too.
                List<Session> actSubjs = MainProgram.ProcessedTimetableDay[item.Key].activeSession;
                int actInsertIndex = 0;
                for (int i = 0; i < actSubjs.Count; i++)
                {
                    if (actSubjs[i].startTime > item.Value.startTime)
                    {
                        actInsertIndex = i;
                        break;
                    }
                }

                MainProgram.ProcessedTimetableDay[item.Key].activeSession.Insert(actInsertIndex, item.Value);
            }
            // Listeners are notified only after every registration has been merged. The early
            // return for a null timetable skips this notification.
            MainProgram.NotifyTimetableRefresh();

        }

        /// <summary>
        /// The response is a flat JSON object with a 'grade' field and one HTML fragment per day
        /// and period, keyed by a day prefix plus a period name, such as "M1", "WLunchtime" or
        /// "F15". Each non-empty fragment becomes one or two Sessions, with times from
        /// GetPeriodByIndex. The result holds days 0 (Monday) to 4 (Friday), or is null when the
        /// JSON itself cannot be read.
        /// </summary>
        public static async Task<Dictionary<int, Day>> ParseTimetable(string content)
        {
            try
            {
                var obj = (JObject)JsonConvert.DeserializeObject(content);
                var grade = (string)obj["grade"];
            
                var original = new Dictionary<int, Day>();
                var names = new List<string>();
                // The period names run from "1" to "15", with "Lunchtime" inserted right after
                // "6", giving 16 names in time order. Sessions are therefore appended to each day
                // in that order.
                for (int m = 1; m <= 15; m++)
                {
                    names.Add(m.ToString());
                    if (m == 6)
                    {
                        names.Add("Lunchtime");
                    }
                }
            
                // Day index j follows the prefix table below: 0 is M, 1 Tu, 2 W, 3 Th and 4 F.
                // GetDayOfWeekFromStartOfString uses the same numbering.
                for (int j = 0; j < 5; j++)
                {
                    var day = new Day();
                    original.Add(j, day);
                    string dayPrefix = new[] { "M", "Tu", "W", "Th", "F" }[j];
                    // previous starts as a new Session rather than null, and only sessions from
                    // plain single-slot cells replace it. Empty cells and two-slot cells leave it
                    // unchanged.
                    Session previous = new Session();
                    foreach (var name in names)
                    {
                        var dayString = (string)obj[dayPrefix + name];
                        // Empty cells are skipped. Any exception while reading a cell is reported,
                        // and only that cell is lost; the rest of the day continues.
                        if (dayString != "")
                        {
                            try
                            {
                                HtmlDocument cellDoc = new HtmlDocument();
                                cellDoc.LoadHtml(dayString);
                                // When a cell holds a div whose class contains 'isntw', its first
                                // div is read as the regular slot and its second div as the
                                // alternative.
                                if (cellDoc.DocumentNode.SelectNodes("./div[contains(@class, 'isntw')]") != null)
                                {
                                    var session = new Session() { day = j };
                                    var time = GetPeriodByIndex(grade, name);
                                    session.startTime = time.Item1;
                                    session.endTime = time.Item2;
                                    bool activeFlag = true;
                                    var actives = cellDoc.DocumentNode.SelectNodes("./div")[0];
                                    // The regular slot counts as filled only when its div has the
                                    // four child nodes read below. Otherwise activeFlag stays true,
                                    // and the alternative becomes the active session.
                                    if (actives.ChildNodes.Count >= 4)
                                    {
                                        session.Name = actives.ChildNodes[0].InnerText;
                                        var teacherData = actives.ChildNodes[2].InnerText;
                                        // The teacher text is split on both kinds of parenthesis:
                                        // part 1 becomes the classroom and part 3 the teacher. For
                                        // "x(R1)y(T)", the parts are "x", "R1", "y", "T" and "",
                                        // so the classroom is "R1" and the teacher is "T". Fewer
                                        // than four parts throws, which loses the cell.
                                        session.teacher = teacherData.Split(new[] { '(', ')' })[3];
                                        session.classroom = teacherData.Split(new[] { '(', ')' })[1];
                                        session.Id = actives.ChildNodes[3].InnerText;
                                        // A name containing a hyphen is split into subject and
                                        // class, keeping only the first two parts, so
                                        // "Maths-10A-x" gives subject "Maths" and class "10A".
                                        // Without a hyphen, the whole name is the subject and
                                        // className is left unset.
                                        var nameParts = session.Name.Split('-');
                                        if (nameParts.Length >= 2)
                                        {
                                            session.subjectName = nameParts[0];
                                            session.className = nameParts[1];
                                        }
                                        else session.subjectName = session.Name;
                                        original[j].allSession.Add(session);
                                        original[j].activeSession.Add(session);
                                        activeFlag = false;
                                    }
                                    // The alternative gets the same period times as the regular
                                    // slot.
                                    var altSession = new Session() { day = j, startTime = time.Item1, endTime = time.Item2 };
                                    // A cell with only one div makes index 1 throw. The per-cell
                                    // catch reports this after the regular session has already
                                    // been added.
                                    var alter = cellDoc.DocumentNode.SelectNodes("./div")[1];
                                    if (alter.ChildNodes.Count >= 4)
                                    {
                                        altSession.Name = alter.ChildNodes[0].InnerText;
                                        var teacherData = alter.ChildNodes[2].InnerText;
                                        altSession.teacher = teacherData.Split(new[] { '(', ')' })[3];
                                        altSession.classroom = teacherData.Split(new[] { '(', ')' })[1];
                                        altSession.Id = alter.ChildNodes[3].InnerText;
                                        altSession.isAlt = true;
                                        var nameParts = altSession.Name.Split('-');
                                        if (nameParts.Length >= 2)
                                        {
                                            altSession.subjectName = nameParts[0];
                                            altSession.className = nameParts[1];
                                        }
                                        else altSession.subjectName = altSession.Name;
                                        // When the regular slot was empty, the alternative becomes
                                        // the active session; otherwise it goes to altsession.
                                        // Either way it is added to allSession, so allSession can
                                        // hold two sessions for one period.
                                        if (activeFlag) original[j].activeSession.Add(altSession);
                                        else original[j].altsession.Add(altSession);
                                        original[j].allSession.Add(altSession);
                                    }
                                }
                                else if (cellDoc.DocumentNode.SelectNodes("./div") != null)
                                {
                                    var session = new Session() { day = j };
                                    var time = GetPeriodByIndex(grade, name);
                                    session.startTime = time.Item1;
                                    session.endTime = time.Item2;
                                    // Plain cells read the fragment's first child node rather than
                                    // its first div, so any text node before the div becomes the
                                    // node that is read.
                                    var actives = cellDoc.DocumentNode.ChildNodes[0];
                                    session.Name = actives.ChildNodes[0].InnerText;
                                    // Teacher and classroom come from child 2, as in the two-slot
                                    // branch, but no Id is read here.
                                    var teacherData = actives.ChildNodes[2].InnerText;
                                    session.teacher = teacherData.Split(new[] { '(', ')' })[3];
                                    session.classroom = teacherData.Split(new[] { '(', ')' })[1];
                                    var nameParts = session.Name.Split('-');
                                    if (nameParts.Length >= 2)
                                    {
                                        session.subjectName = nameParts[0];
                                        session.className = nameParts[1];
                                    }
                                    else session.subjectName = session.Name;

                                    // Consecutive plain cells with the same Name are merged by
                                    // extending the end time of the last session in both lists, so
                                    // a lesson in periods 1 and 2 becomes one session from 08:10
                                    // to 09:30. Empty cells do not reset previous, so the same
                                    // name two periods apart also merges.
                                    if (previous != null)
                                    {
                                        if (previous.Name != session.Name)
                                        {
                                            original[j].allSession.Add(session);
                                            original[j].activeSession.Add(session);
                                        }
                                        else
                                        {
                                            original[j].activeSession[original[j].activeSession.Count - 1].endTime = session.endTime;
                                            original[j].allSession[original[j].allSession.Count - 1].endTime = session.endTime;
                                        }
                                    }
                                    else
                                    {
                                        original[j].allSession.Add(session);
                                        original[j].activeSession.Add(session);
                                    }
                                    previous = session;
                                }
                            }
                            catch (Exception e)
                            {
                                Diagnostics.ReportError(e);
                            }
                        }
                    }

                }

                // Days with no filled cells are still present, with empty session lists.
                return original;
            }
            catch (Exception e)
            {
                // Only a failure of the outer parse, such as JSON that cannot be read or a missing
                // 'grade', lands here. The raw response is attached to the report, and null is
                // returned.
                Diagnostics.ReportError(e, new Dictionary<string, string> { { "string", content } });
                return null;
            }
        }

        /// <summary>
        /// Tags and the &amp;nbsp; entity are removed first and the ends trimmed. After that, every
        /// run of two or more whitespace characters becomes one space, while a single tab or
        /// newline stays as it is. For "&lt;b&gt;A&lt;/b&gt;&amp;nbsp; \n B", the result is "A B".
        /// </summary>
        public static string ScrubHtml(string value)
        {
            // Removes tags and collapses repeated whitespace
            return Regex.Replace(Regex.Replace(value, "<[^>]+>|&nbsp;", "").Trim(),
                @"\s{2,}", " ");
        }

        /// <summary>
        /// tries defaults to 2, so there are at most two attempts, and unlike most fetchers
        /// HttpRequestException is retried too. On the page, a row whose first cell has attributes
        /// starts a new subject, and the rows after it are that subject's tests.
        /// </summary>
        public static async Task GetAssessments(int tries = 2)
        {
            if (tries <= 0) return;
            var verify = await VerifyLoginState();
            if (!verify) return;
            try
            {
                var data = await
                    (await client.GetAsync(site + "/user/" + userID + "/assessment/list/")).Content
                    .ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(data);
                var classes = new List<Subject>();
                Subject current = null;

                // A page with no rows leaves classes empty. The empty list still replaces
                // MainProgram.Assessments, but the check below keeps it out of the cache.
                var rows = doc.DocumentNode.SelectNodes(".//tr");
                if (rows != null)
                {
                    foreach (var row in rows)
                    {
                        var columns = row.SelectNodes("./td");
                        // The header row and blank rows are recognised by the text of their first
                        // cell and skipped.
                        var name = ScrubHtml(columns[0].InnerText);
                        if (name == "" || name == "Date of assessment") continue;

                        if (columns[0].HasAttributes)
                        {
                            // Subject rows must contain a hyphen: "Maths-10A" gives subject
                            // "Maths" and class "10A". A name without a hyphen throws, which ends
                            // the whole parse in the general catch, with nothing published or
                            // cached.
                            var description = name.Split("-");
                            current = new Subject();
                            current.subjectName = description[0];
                            current.className = description[1];
                            classes.Add(current);
                        }
                        else
                        {
                            // A test row is read from seven cells in fixed order: date, teacher,
                            // name, type, score, maximum and average.
                            var test = new Test();
                            test.date = columns[0].InnerText.Trim();
                            test.teacher = columns[1].InnerText.Trim();
                            test.name = columns[2].InnerText.Trim();
                            test.type = columns[3].InnerText.Trim();
                            test.score = columns[4].InnerText.Trim();
                            test.max = columns[5].InnerText.Trim();
                            test.avg = columns[6].InnerText.Trim();
                            //Colours
                            test.color = row.GetAttributeValue("bgcolor", "#FFF68F");

                            // The colour is the row's bgcolor, or a fixed fallback when the
                            // attribute is absent. A test row that comes before any subject row
                            // leaves current null and throws, ending the parse.
                            current.tests.Add(test);
                        }
                    }
                }

                // Only a non-empty list is cached, so the cache keeps the last list that had
                // subjects.
                if (classes.Count != 0)
                {
                    Filewrite.saveDataByKey("Assessment", JsonConvert.SerializeObject(classes));
                }
                MainProgram.Assessments = classes;
                MainProgram.NotifyAssessmentRefresh();
            }
            catch (TaskCanceledException)
            {
                await GetAssessments(tries - 1);
                return;
            }
            catch (HttpRequestException)
            {
                await GetAssessments(tries - 1);
                return;
            }
            catch (TimeoutException)
            {
                await GetAssessments(tries - 1);
                return;
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
            }
        }

        /// <summary>
        /// Takes the href of the last link in the second 'top10' div, drops its query, splits it on
        /// '/' with empty parts removed, and parses part 3. For "/user/s1/homework/7/?x", the parts
        /// are user, s1, homework and 7, which gives 7. Every failure returns 0, and timeouts are
        /// not retried.
        /// </summary>
        public static async Task<int> GetHomeworkTotal()
        {
            var verify = await VerifyLoginState();
            if (!verify) return 0;
            try
            {
                var url = site + "/user/" + userID + "/homework/";
                var data = await (await client.GetAsync(url)).Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(data);
                // Fewer than two 'top10' divs, or none at all, throws and is reported. The null
                // and count check below covers only a second div that has no links.
                var rowsRef = doc.DocumentNode.SelectNodes("//div[@class='top10']")[1].SelectNodes("./a");
                if (rowsRef == null || rowsRef.Count <= 0) return 0;
                var lastRef = rowsRef[rowsRef.Count - 1];
                return int.Parse(lastRef.GetAttributeValue("href", "0").Split('?')[0].Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries)[3]);
            }
            catch (TaskCanceledException)
            {
                return 0;
            }
            catch (TimeoutException)
            {
                return 0;
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return 0;
            }
        }

        /// <summary>
        /// i is the retry budget, but GetHomeworkByPage catches cancellations and timeouts itself.
        /// Those exceptions from the fetch therefore never reach the retry branches here.
        /// </summary>
        public static async Task GetHomework(int i = 3)
        {
            var verify = await VerifyLoginState();
            if (!verify || i <= 0) return;
            try
            {
                // Only page 1 is fetched and cached here. A failed fetch gives a Homeworks without
                // its page number, and the stored list is kept.
                Homeworks packed = await GetHomeworkByPage(1);
                if (packed.i != 1) return;
                Filewrite.saveDataByKey("Homework", JsonConvert.SerializeObject(packed));

                // The new page 1 replaces the published homework list only after it has been
                // cached.
                MainProgram.Homeworks = packed;
                MainProgram.NotifyHomeworkRefresh();

            }
            catch (TaskCanceledException)
            {
                await GetHomework(i - 1);
                return;
            }
            catch (TimeoutException)
            {
                await GetHomework(i - 1);
                return;
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
            }
        }

        /// <summary>
        /// Returns a Homeworks whose i equals page only when the page was fetched and parsed. Every
        /// failure returns a new Homeworks without that page number, which is how GetHomework tells
        /// the two apart.
        /// </summary>
        public static async Task<Homeworks> GetHomeworkByPage(int page = 1)
        {
            var verify = await VerifyLoginState();
            if (!verify) return new Homeworks();
            try
            {
                var url = $"{site}/user/{userID}/homework/{page}/";
                var data = await (await client.GetAsync(url)).Content.ReadAsStringAsync();
                Homeworks packed = new Homeworks();
                packed.homeworks = new List<Homework>();
                packed.i = page;
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(data);

                // Row 0 is the header, so the loop starts at 1. A page without the table leaves
                // rows null, and the NullReferenceException is caught without a report, returning
                // an empty Homeworks.
                var rows = doc.DocumentNode.SelectNodes("//table[@class='mark_tabl a12']//tr");
                for (int i = 1; i < rows.Count; i++)
                {
                    var columns = rows[i].SelectNodes("./td");
                    // Rows with fewer than eight cells are skipped, because columns[7] is read.
                    if (columns.Count < 8) continue;

                    // The course name is after the first double &nbsp; in the second cell.
                    var courseData = columns[1].InnerText.Split(new[] { "&nbsp;&nbsp;" }, StringSplitOptions.None);
                    Homework homework = new Homework();
                    // courseData[1] is the text between the first and second double &nbsp;. A cell
                    // with no double &nbsp; throws, and the page is lost with a report.
                    homework.course = courseData[1];
                    homework.teacher = columns[2].InnerText;
                    homework.desc = columns[3].InnerText;
                    // Cell 4 is not read.
                    homework.due = columns[5].InnerText;
                    homework.addtime = columns[6].InnerText;
                    // The ID is the span's id attribute with "done_" removed, so "done_42" gives
                    // "42", and a span without an id gives the text "null". A cell without a span
                    // throws NullReferenceException, which returns an empty Homeworks without a
                    // report.
                    homework.homeworkID = columns[7].SelectSingleNode(".//span").GetAttributeValue("id", "null").Replace("done_", "");
                    homework.pageID = page.ToString();
                    packed.homeworks.Add(homework);
                }

                return packed;
            }
            catch (TaskCanceledException)
            {
                return new Homeworks();
            }
            catch (TimeoutException)
            {
                return new Homeworks();
            }
            catch (NullReferenceException)
            {
                return new Homeworks();
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return new Homeworks();
            }
        }

        /// <summary>
        /// Parses the second table on the attendance page, where each row is one date. Status cells
        /// are found by the class 'tafeyl_ay &lt;colour&gt;' and mapped back to an AttendanceType.
        /// They are then filtered and collapsed, and each remaining cell with text becomes a
        /// record.
        /// </summary>
        public static async Task<List<AttendanceRecord>> GetAttendance(int tries = 3)
        {
            var verify = await VerifyLoginState();
            if (!verify || tries <= 0) return new List<AttendanceRecord>();
            try
            {
                var url = site + "/user/" + userID + "/attendance/";
                var data = await (await client.GetAsync(url)).Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(data);
                List<AttendanceRecord> records = new List<AttendanceRecord>();
                // The first and last rows are removed before the loop. A table with fewer than two
                // rows throws, which is reported and gives an empty list.
                var rows = doc.DocumentNode.SelectNodes(".//table")[1].SelectNodes(".//tr");
                rows.RemoveAt(0);
                rows.RemoveAt(rows.Count - 1);
                //Key[Attendance Type] = Corresponding Name of Colour Section
                var _attendanceMap = new Dictionary<AttendanceType, string>()
                {
                    { AttendanceType.Sick, "yellow"},
                    { AttendanceType.Unapproved,  "zhongse" },
                    { AttendanceType.Approved, "blue" },
                    { AttendanceType.Late, "late" },
                    { AttendanceType.Unrecorded, "white" },
                    { AttendanceType.Early, "gray"}
                };
                foreach (var row in rows)
                {
                    // The date is the text of the first two spans in the second 'tafeyl_ay' cell,
                    // joined by '-'.
                    var dateSpans = row.SelectNodes(".//td[@class='tafeyl_ay']")[1].SelectNodes(".//span");
                    var dateRaw = dateSpans[0].InnerText + "-" + dateSpans[1].InnerText;
                    var needed = new List<(HtmlNode node, AttendanceType type)>();
                    // Keys.ElementAt(j) and Values.ElementAt(j) walk the same entry order, so they
                    // always refer to one pair. The Select is turned into a list inside the loop,
                    // so the captured j is read while it still holds this pass's value.
                    for (int j = 0; j < _attendanceMap.Count; j++) //Collect cells carrying an indicating status
                    {
                        // The class attribute must equal this string exactly, so a cell with extra
                        // classes or extra spacing is not found.
                        var current = row.SelectNodes(".//td[@class='tafeyl_ay " + _attendanceMap.Values.ElementAt(j) + "']");
                        if (current != null && current.Count > 0)
                        {
                            if (current.Any(x => x.HasChildNodes))
                            {
                                //Just in case
                                needed.AddRange(current.Select(node => (node, _attendanceMap.Keys.ElementAt(j))).ToList());
                            }
                        }
                    }
                    // Rows in which no colour class matched are skipped.
                    if (needed == null || needed.Count <= 0) continue;
                    if (needed.Any(x => x.node.HasChildNodes))
                    {
                        // Approved cells are removed before collapsing, so they never produce a
                        // record.
                        needed = needed.Where(x => x.type != AttendanceType.Approved).ToList();
                        // Neighbouring entries with the same font text are collapsed. The index
                        // advances only when nothing was removed, so a run of any length leaves one.
                        for (int i = 0; i < needed.Count - 1;)
                        {
                            // The remaining cells are ordered by map type: Sick, Unapproved, Late,
                            // Unrecorded, Early. When two neighbours have the same font text, the
                            // earlier type wins. A cell without a font element makes
                            // SelectSingleNode return null, and the page fails into the general
                            // catch.
                            if (needed[i].Item1.SelectSingleNode(".//font").InnerText ==
                                needed[i + 1].Item1.SelectSingleNode(".//font").InnerText)
                            {
                                needed.RemoveAt(i + 1);
                            }
                            else i++;
                        }

                        // Entries with empty font text are removed in a second pass, after
                        // collapsing, so two empty neighbours are first collapsed into one and
                        // then removed.
                        for (var i = 0; i < needed.Count;)
                        {
                            if (needed[i].Item1.SelectSingleNode(".//font").InnerText == "")
                            {
                                needed.RemoveAt(i);
                            }
                            else i++;
                        }
                        foreach (var entity in needed)
                        {
                            var cell = entity.Item1;
                            AttendanceType type = entity.Item2;
                            // A cell whose inner HTML is completely empty is also skipped.
                            if (cell.InnerHtml == "") continue;

                            // Each record carries the font text, the joined date and the type
                            // found for that cell.
                            AttendanceRecord attd = new AttendanceRecord(cell.SelectSingleNode(".//font").InnerText, dateRaw, type);
                            records.Add(attd);
                        }
                    }
                }

                return records;

            }
            catch (TaskCanceledException)
            {
                // The retry returns its own new list, and records from the failed attempt are
                // discarded.
                return await GetAttendance(tries - 1);
            }
            catch (TimeoutException)
            {
                return await GetAttendance(tries - 1);
            }
            catch (Exception e)
            {
                VelleVan.Diagnostics.ReportError(e);
                return new List<AttendanceRecord>();
            }
        }

        /// <summary>
        /// Exam rows are tr elements whose class attribute is present but empty. Cells 1 to 6 give
        /// the code, subject, date, time, room and seat.
        /// </summary>
        public static async Task<List<VelleVan.Models.Exam>> GetExamTimetable(int i = 3)
        {
            List<VelleVan.Models.Exam> examTimetable = new List<VelleVan.Models.Exam>();
            var verify = await VerifyLoginState();
            if (!verify || i <= 0) return examTimetable;

            try
            {
                var url = site + "/user/" + userID + "/student/examtimetable/";
                var strings = await (await client.GetAsync(url)).Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(strings);
                // A page with no such rows makes SelectNodes return null, so the foreach throws.
                // The error is reported, nothing is cached, and any rows added before a failure
                // are returned.
                foreach (var exam in doc.DocumentNode.SelectNodes("//tr[@class=\"\"]"))
                {

                    //Individual Exam Node , uses the node to get the data
                    VelleVan.Models.Exam examItem = new VelleVan.Models.Exam();
                    var cells = exam.SelectNodes("./td");
                    examItem.Code = cells[1].InnerText;
                    examItem.Subject = cells[2].InnerText;
                    // Non-breaking-space entities in the date become plain spaces.
                    examItem.Date = cells[3].InnerText.Replace("&nbsp;", " ");
                    examItem.Time = cells[4].InnerText;
                    examItem.Room = cells[5].InnerText;
                    examItem.SeatNo = cells[6].InnerText;
                    examTimetable.Add(examItem);
                }
                // The list is cached only when every row was read.
                Filewrite.saveDataByKey("ExamTimetable", JsonConvert.SerializeObject(examTimetable));
                return examTimetable;
            }
            catch (TaskCanceledException)
            {
                return await GetExamTimetable(i - 1);
            }
            catch (TimeoutException)
            {
                return await GetExamTimetable(i - 1);
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return examTimetable;
            }
        }

        /// <summary>
        /// 获取最基本的个人信息: 姓名，学号，班级，班级排名
        /// </summary>
        public static async Task GetProfile(int i = 3)
        {
            // i is the retry budget, as in GetTimetable. An error other than a timeout or a
            // cancellation returns without touching the published or cached profile.
            var verify = await VerifyLoginState();
            if (!verify || i <= 0) return;

            // The profile is assigned and cached only when the page was parsed; after an error the
            // stored profile is kept.
            VelleVan.Models.Profile profile = new VelleVan.Models.Profile();
            try
            {
                var url = site + "/user/" + userID + "/";
                var strings = await (await client.GetAsync(url)).Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(strings);

                // The 'sname' text splits on double &nbsp; into number, house and class. The
                // number sits inside the first parentheses of part 0.
                var datas = doc.DocumentNode.SelectSingleNode("//div[@class='sname']")
                    .InnerText.Split(new[] { "&nbsp;&nbsp;" }, StringSplitOptions.None);
                // The graduation value is the first four characters of the last space-separated
                // word in the 'cta' div. A last word shorter than four characters throws, and the
                // stored profile is kept.
                var graObj = doc.DocumentNode.SelectSingleNode("//div[@class='cta']");
                var gra = graObj.InnerText.Split(' ').Last();
                profile.Name = doc.DocumentNode.SelectSingleNode("//div[@class='hb t_12']/span").InnerText;
                // The number is the text between the first pair of parentheses: for "Name (123)",
                // the split gives "Name ", "123" and "", so the number is "123". House and Class
                // are set only when the sname text has that many parts.
                profile.Number = datas[0].Split(new[] { '(', ')' })[1];
                if (datas.Length >= 2) profile.House = datas[1];
                if (datas.Length >= 3) profile.Class = datas[2];
                //Class rank not found in CMS. Maintained due to back-compatability
                profile.Rank = 0;
                profile.Graduation = gra.Substring(0, 4);
            }
            catch (TaskCanceledException)
            {
                await GetProfile(i - 1);
                return;
            }
            catch (TimeoutException)
            {
                await GetProfile(i - 1);
                return;
            }
            catch (Exception e)
            {
                VelleVan.Diagnostics.ReportError(e);
                return;
            }
            // This runs only when the try block finished without an exception. The retry branches
            // return right after their recursive call, which does this step itself when it
            // succeeds.
            MainProgram.Profile = profile;
            MainProgram.NotifyProfileRefresh();
            Filewrite.saveDataByKey("Info", JsonConvert.SerializeObject(MainProgram.Profile));
            // The house is also stored under its own key. It stays unset when the sname text had
            // no second part.
            Filewrite.saveDataByKey("House", profile.House);
        }

        /// <summary>
        /// Unlike most fetchers, it does not call VerifyLoginState and uses client directly. It
        /// posts a form asking for page 1 of the public daily bulletins and reads the HTML in the
        /// JSON field page_content.
        /// </summary>
        public static async Task<List<Bulletin>> GetDailyBulletin(int i = 3)
        {
            var bulletins = new List<Bulletin>();
            if (i <= 0) return bulletins;
            try
            {
                var values = new Dictionary<string, string>
                {
                    { "Model_kind", "daily_bulletin" },
                    { "page", "1"},
                    { "block_ID", "daily_bulletin_page_content"},
                    { "category", "public"}
                };
                var strings = await (await client.PostAsync(site + "/user/ajax/get_page_content/", new FormUrlEncodedContent(values))).Content.ReadAsStringAsync();
                // A reply shorter than ten characters counts as no bulletins: it returns an empty
                // list and leaves the cache untouched.
                if (strings.Length < 10) return bulletins;

                var json = (JObject)JsonConvert.DeserializeObject(strings);
                var pageContent = (string)json["page_content"];

                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(pageContent);
                var docRow = doc.DocumentNode.SelectNodes("//tr");
                // A fragment with no rows leaves docRow null, so the foreach throws into the outer
                // general catch, which returns an empty list.
                foreach (var node in docRow)
                {
                    try
                    {
                        var cells = node.SelectNodes("./td");
                        // A row needs more than seven cells, because cells[7] is read. Cell 6 is
                        // not used.
                        if (cells != null && cells.Count > 7)
                        {
                            Bulletin bulletin = new Bulletin();
                            bulletin.Applicant = ProcessImproperString(cells[1].InnerText);
                            bulletin.Subject = cells[2].InnerText;
                            bulletin.Category = cells[3].InnerText;
                            bulletin.InformTime = cells[4].InnerText; //Date of release
                            bulletin.CreateTime = cells[5].InnerText; // Date of creation
                            // The link is the href of the second child node of cell 7. A row where
                            // that node or attribute is missing is dropped by the per-row catch,
                            // without a report.
                            bulletin.Ref = cells[7].ChildNodes[1].Attributes["href"].Value; //Direct Link to content
                            // InformTime is the only text field here that is not passed through
                            // ProcessImproperString.
                            bulletin.Subject = ProcessImproperString(bulletin.Subject);
                            bulletin.Category = ProcessImproperString(bulletin.Category);
                            bulletin.CreateTime = ProcessImproperString(bulletin.CreateTime);
                            bulletins.Add(bulletin);
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }

                // The list is cached even when it is empty, as long as the reply passed the length
                // check.
                Filewrite.saveDataByKey("Bulletin", JsonConvert.SerializeObject(bulletins));

                return bulletins;
            }
            catch (TaskCanceledException)
            {
                return await GetDailyBulletin(i - 1);
            }
            catch (TimeoutException)
            {
                return await GetDailyBulletin(i - 1);
            }

            catch (Exception e)
            {
                VelleVan.Diagnostics.ReportError(e);
                return bulletins;
            }
        }

        /// <summary>
        /// Removes &amp;nbsp; entities without putting a space in their place, then trims and
        /// collapses whitespace: "A&amp;nbsp;B  C " becomes "AB C".
        /// </summary>
        private static string ProcessImproperString(string processed)
        {
            processed = processed.Replace("&nbsp;", "");
            return CompactWhitespaces(processed);
        }

        /// <summary>
        /// A null string throws in the StringBuilder constructor. An empty string comes back empty.
        /// </summary>
        public static string CompactWhitespaces(string s)
        {
            var sb = new StringBuilder(s);
            CompactWhitespaces(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Works in place. It finds the first and last non-whitespace characters, copies that range
        /// to the front, writes one ' ' for each run of whitespace of any kind, then cuts the
        /// builder to the written length. For " a\t\n b ", the result is "a b".
        /// </summary>
        public static void CompactWhitespaces(StringBuilder sb)
        {
            var len = sb.Length;
            if (len == 0)
            {
                return;
            }

            var start = 0;
            for (; start < len; ++start)
            {
                if (!char.IsWhiteSpace(sb[start]))
                {
                    break;
                }
            }
            if (start == len)
            {
                // The sb contains only white spaces.
                sb.Length = 0;
                return;
            }

            var end = len - 1;
            for (; end >= 0; --end)
            {
                if (!char.IsWhiteSpace(sb[end]))
                {
                    break;
                }
            }

            var count = 0;
            var previousIsWhiteSpace = false;
            // count never passes current, so each write at count only overwrites a character that
            // has already been read.
            for (var current = start; current <= end; ++current)
            {
                if (char.IsWhiteSpace(sb[current]))
                {
                    if (!previousIsWhiteSpace)
                    {
                        previousIsWhiteSpace = true;
                        sb[count++] = ' ';
                    }
                }
                else
                {
                    previousIsWhiteSpace = false;
                    sb[count++] = sb[current];
                }
            }

            sb.Length = count;
        }

        /// <summary>
        /// Marks a homework as finished with a GET to the marktofinished path and returns whether
        /// the status was 2xx. Redirects are not followed, so a 3xx answer gives false. It does not
        /// call VerifyLoginState, and if client is still null the NullReferenceException is
        /// reported and false is returned.
        /// </summary>
        public static async Task<bool> CompleteHomework(string ID, int i = 3)
        {
            if (i <= 0) return false;
            try
            {
                return (
                    await client.GetAsync(site + "/user/" + userID + "/homework/marktofinished/" +
                                          ID + "/")).IsSuccessStatusCode;
            }
            catch (TaskCanceledException)
            {
                return await CompleteHomework(ID, i - 1);
            }
            catch (TimeoutException)
            {
                return await CompleteHomework(ID, i - 1);
            }
            catch (Exception e)
            {
                VelleVan.Diagnostics.ReportError(e);
                return false;
            }
        }

        /// <summary>
        /// Offline mode, missing internet access or LoggedIn being false returns false at once,
        /// with no request. Within a minute of LastLogin it returns true without a request.
        /// Otherwise it GETs the home page and accepts a 200 answer; any other status leads to a
        /// new Login whose code must be 100.
        /// </summary>
        public static async Task<bool> VerifyLoginState(int i = -999)
        {
            try
            {
                // Connectivity comes from Xamarin.Essentials. Any network state other than full
                // internet access counts as offline here.
                if (MainProgram.isOffline || Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    return false;
                }
                if (!LoggedIn) return false;

                var forceLogin = false;

                // The one-minute window runs from whichever last set LastLogin: a successful
                // password login in Login, or the assignment just below.
                if ((DateTime.Now - LastLogin).TotalMinutes < 1 && !forceLogin) return true;
                LastLogin = DateTime.Now;
                var result = await client.GetAsync(site + "/user/" + userID + "/");
                if (result.StatusCode == System.Net.HttpStatusCode.OK) return true;
                else
                {
                    // Login runs with the stored credentials and forgetCookie left false, so it
                    // tries the cookies once more before the password exchange.
                    var loginStatus = (await Login(userID, passwordRaw)).Substring(0, 3);
                    if (loginStatus.Equals("100")) return true;
                }
                return false;
            }
            catch (Exception e)
            {
                // Cancellations and HttpRequestException are not reported, but every exception
                // leads to a new Login attempt.
                var exceptionIgnored = e is TaskCanceledException || e is HttpRequestException;
                if (!exceptionIgnored) Diagnostics.ReportError(e);
                var loginStatus = (await Login(userID, passwordRaw)).Substring(0, 3);
                if (loginStatus.Equals("100")) return true;
                // When the portal refuses that login, the app is logged out as a whole, not just
                // this call; a login that timed out or failed ("800", "900") keeps it signed in.
                if (!loginStatus.Equals("800") && !loginStatus.Equals("900")) MainProgram.Logout();
                return false;
            }
        }

        public static async Task<List<Notice>> GetNotice(int i = 3)
        {
            // i is the retry budget. A timeout or a cancellation retries with i - 1.
            if (!await VerifyLoginState() || i <= 0) return new List<Notice>();
            try
            {
                var strings = await (await client.GetAsync(site + "/user/" + userID + "/")).Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(strings);
                var result = new List<Notice>();
                // Notices are read from the div whose id contains 'cms-home-mytjgg-block'. When
                // that div is missing, the empty list is still cached and replaces the earlier
                // notices.
                var root = doc.DocumentNode.SelectSingleNode("//div[contains(@id,'cms-home-mytjgg-block')]");
                if (root != null)
                {
                    var rows = root.ChildNodes;
                    foreach (var node in rows)
                    {
                        if (node.HasChildNodes)
                        {
                            // ChildNodes includes text nodes, so indexes 3 and 5 count them too. A
                            // row needs at least six child nodes.
                            if (node.ChildNodes.Count >= 6)
                            {
                                Notice notice = new Notice();
                                // The title drops its first character. The link is the href of
                                // child 1 inside child 3, or the text "NULL" when that attribute
                                // is absent.
                                notice.Title = node.ChildNodes[3].InnerText.Remove(0, 1);
                                notice.Ref = node.ChildNodes[3].ChildNodes[1].GetAttributeValue("href", "NULL");
                                notice.Time = node.ChildNodes[5].InnerText.Replace("&nbsp;", "");
                                result.Add(notice);
                            }
                        }
                    }
                }
                Filewrite.saveDataByKey("Notice", JsonConvert.SerializeObject(result));
                return result;
            }
            catch (TaskCanceledException)
            {
                return await GetNotice(i - 1);
            }
            catch (TimeoutException)
            {
                return await GetNotice(i - 1);
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return new List<Notice>();
            }
        }

        /// <summary>
        /// Reads the second 'mark_tabl a12' table on the ECA page. GetECAAttendance reads the first
        /// table from the same address.
        /// </summary>
        public static async Task<List<Activity>> GetActivity(int i = 3)
        {
            if (!await VerifyLoginState() || i <= 0)
                return new List<Activity>();
            try
            {
                var strings = await (await client.GetAsync(site + "/user/" + userID + "/ecaclass/student/" + userID + "/")).Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(strings);
                var rows = doc.DocumentNode.SelectNodes("//table[@class='mark_tabl a12']")[1].SelectNodes("./tr");
                // The header row is removed first. Fewer than two such tables throws, which is
                // reported and gives an empty list.
                rows.RemoveAt(0);
                var result = new List<Activity>();
                foreach (var row in rows)
                {
                    // Only the odd child indexes from 3 to 17 are read, and ChildNodes includes
                    // text nodes, so a row needs at least 18 child nodes. Child 1 is not read.
                    if (row.ChildNodes.Count >= 18)
                    {
                        Activity activity = new Activity();
                        activity.Date = ProcessImproperString(row.ChildNodes[3].InnerText);
                        activity.Type = ProcessImproperString(row.ChildNodes[5].InnerText);
                        activity.Kind = ProcessImproperString(row.ChildNodes[7].InnerText);
                        activity.Teacher = ProcessImproperString(row.ChildNodes[9].InnerText);
                        activity.Recorder = ProcessImproperString(row.ChildNodes[11].InnerText);
                        activity.Count = ProcessImproperString(row.ChildNodes[13].InnerText);
                        activity.Timespan = ProcessImproperString(row.ChildNodes[15].InnerText);
                        activity.Remark = ProcessImproperString(row.ChildNodes[17].InnerText);
                        result.Add(activity);
                    }
                }
                return result;
            }
            catch (TaskCanceledException)
            {
                return await GetActivity(i - 1);
            }
            catch (TimeoutException)
            {
                return await GetActivity(i - 1);
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return new List<Activity>();
            }
        }

        /// <summary>
        /// Every 'mark_tabl a12' table except the first is read. Each child node with six or more
        /// children of its own supplies a title, a link and a test day.
        /// </summary>
        public static async Task<List<Report>> GetReportList(int i = 3)
        {
            if (!await VerifyLoginState() || i <= 0)
                return new List<Report>();
            try
            {
                var strings = await (await client.GetAsync(site + "/user/" + userID + "/report/")).Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(strings);
                var tables = doc.DocumentNode.SelectNodes("//table[@class='mark_tabl a12']");
                // The first table is removed. A page without these tables leaves tables null,
                // which is reported and gives an empty list.
                tables.RemoveAt(0);
                var result = new List<Report>();
                if (tables.Count > 0)
                {
                    foreach (var table in tables)
                    {
                        var data = table.ChildNodes;
                        Report one = new Report();
                        foreach (var node in data)
                        {
                            if (node.ChildNodes.Count >= 6)
                            {
                                //Exam type
                                one.Title = ProcessImproperString(node.ChildNodes[3].InnerText);
                                //Link to result content
                                one.Ref = ProcessImproperString(node.ChildNodes[3].FirstChild.Attributes["href"].Value);
                                //Exam date
                                one.TestDay = ProcessImproperString(node.ChildNodes[5].InnerText);
                                result.Add(one);
                            }
                        }
                    }
                }
                return result;
            }
            catch (TaskCanceledException)
            {
                return await GetReportList(i - 1);
            }
            catch (TimeoutException)
            {
                return await GetReportList(i - 1);
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return new List<Report>();
            }
        }

        /// <summary>
        /// Fetches one report page from site + href and keeps its raw HTML in HtmlData. Success
        /// says whether the download worked, and CanParse whether the per-subject blocks were read;
        /// HtmlData stays set even when CanParse is false.
        /// </summary>
        public static async Task<ReportRecords> GetReport(string href, int i = 3)
        {
            if (!await VerifyLoginState() || i <= 0)
                return new ReportRecords() { Success = false };
            ReportRecords report = new ReportRecords();
            HtmlDocument mainContent = new HtmlDocument();
            // The download has its own catch that returns at once, so cancellations and timeouts
            // there are not retried. The retry branches below only see exceptions thrown while
            // parsing.
            try
            {
                report.HtmlData = await (await client.GetAsync(site + href)).Content.ReadAsStringAsync();
                report.Success = true;
                mainContent.LoadHtml(report.HtmlData);
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                Console.WriteLine(e);
                return new ReportRecords() { Success = false };
            }
            //Parsing the main table to grab needed data
            try
            {
                var mainTable = mainContent.DocumentNode.SelectNodes("//div[@class='tlisttop_x']");
                var exTable = mainContent.DocumentNode.SelectNodes("//div[@class='hb top5']");
                // Subject blocks ('tlisttop_x') and detail blocks ('hb top5') are paired by index.
                // When the detail list is shorter, exTable[j] throws, and the records read so far
                // are returned with CanParse false.
                if (mainTable == null || exTable == null)
                {
                    report.CanParse = false;
                    return report;
                }

                for (int j = 0; j < mainTable.Count; j++)
                {
                    var source = mainTable[j];
                    var details = exTable[j];
                    ReportRecord record = new ReportRecord();
                    //Uses special character to split all info
                    var titles = source.ChildNodes[1].InnerText.Split(new[] { "&nbsp;" }, StringSplitOptions.RemoveEmptyEntries);
                    if (titles.Length >= 2)
                    {
                        record.Grade = titles[1];
                    }

                    if (titles.Length >= 1)
                    {
                        record.Subject = titles[0];
                    }

                    // Child 5 is split the same way, giving level and then score, and each part
                    // loses its first three characters, so "ab:B" becomes "B". A part shorter than
                    // three characters throws, which sets CanParse to false.
                    var score = source.ChildNodes[5].InnerText.Split(new[] { "&nbsp;" }, StringSplitOptions.RemoveEmptyEntries);
                    if (score.Length >= 2)
                    {
                        record.Score = score[1].Remove(0, 3);
                    }

                    if (score.Length >= 1)
                    {
                        record.Level = score[0].Remove(0, 3);
                    }
                    //ReportCommentSection
                    var comments = details.SelectSingleNode(".//div[@class='t_12 dapyeve top5 m_bottom10']");
                    if (comments != null)
                    {
                        // The comment loses its first three characters before its whitespace is
                        // tidied.
                        record.Comment = ProcessImproperString(comments.InnerText.Remove(0, 3));
                    }
                    if (details.ChildNodes.Count >= 2)
                    {
                        // The average comes from the detail block's child 1 and loses its first
                        // four characters.
                        record.AverageScore = ProcessImproperString(details.ChildNodes[1].InnerText.Remove(0, 4));
                    }
                    report.Records.Add(record);
                }
                report.CanParse = true;
                return report;
            }
            catch (TaskCanceledException)
            {
                return await GetReport(href, i - 1);
            }
            catch (TimeoutException)
            {
                return await GetReport(href, i - 1);
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                report.CanParse = false;
                return report;
            }
        }

        /// <summary>
        /// Posts the date as yyyy-MM-dd with kind -1 and reads a JSON reply holding an HTML
        /// fragment and a row count. It returns null when the login check fails, the retries are
        /// used up or an error occurs, and an empty list when the count is below 2.
        /// </summary>
        public static async Task<List<CalendarEvent>> GetCalendar(DateTime date, int i = 3)
        {
            if (!await VerifyLoginState() || i <= 0) return null;
            try
            {
                var values = new Dictionary<string, string>
                {
                    { "theday", date.ToString("yyyy-MM-dd") },
                    { "kind", "-1"}
                };
                var strings = await (await client.PostAsync(site + "/user/getcalendarbyday/", new FormUrlEncodedContent(values))).Content.ReadAsStringAsync();
                var result = new List<CalendarEvent>();
                //rows = 1 means there is no event that day
                var obj = (JObject)JsonConvert.DeserializeObject(strings);
                var htmlStr = (string)obj["calendarinfo"];
                var rows = (int)obj["rows"];
                // A count of 0 or 1 returns the empty list without parsing the HTML.
                if (rows < 2) return result;

                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(htmlStr);
                // Every td becomes one event, even one without strong or span content, which keeps
                // its default Title and Type.
                var events = doc.DocumentNode.SelectNodes("//td");
                if (events != null)
                {
                    foreach (var node in events)
                    {
                        CalendarEvent calendarEvent = new CalendarEvent();
                        var type = node.SelectNodes(".//strong");
                        if (type != null)
                        {
                            foreach (var typeNode in type)
                            {
                                // A strong text that appears more than once in one cell is added
                                // only once.
                                if (!calendarEvent.Type.Contains(typeNode.InnerText)) calendarEvent.Type.Add(typeNode.InnerText);
                            }
                        }
                        var content = node.SelectNodes(".//span");
                        if (content != null && content.Count >= 2)
                        {
                            // GetDirectInnerText leaves out text inside nested elements of the
                            // second span.
                            calendarEvent.Title = ProcessImproperString(content[1].GetDirectInnerText());
                            if (calendarEvent.Title.Length >= 4)
                                calendarEvent.Title = calendarEvent.Title.Remove(0, 3); //Trim first 3 char that is not needed
                        }
                        result.Add(calendarEvent);
                    }

                }
                return result;
            }
            catch (TaskCanceledException)
            {
                return await GetCalendar(date, i - 1);
            }
            catch (TimeoutException)
            {
                return await GetCalendar(date, i - 1);
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return null;
            }
        }

        /// <summary>
        /// Returns the inner HTML of the first div whose class contains 'cn_div'. href is appended
        /// straight to site, which has no trailing slash, so it needs its own leading '/'. A page
        /// without that div throws NullReferenceException, which is reported and gives null.
        /// </summary>
        public static async Task<string> GetBulletinContent(string href, int i = 3)
        {
            if (!await VerifyLoginState() || i <= 0) return null;
            try
            {
                var page = await (await client.GetAsync(site + href)).Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(page);
                return doc.DocumentNode.SelectSingleNode("//div[contains(@class, 'cn_div')]").InnerHtml;
            }
            catch (TaskCanceledException)
            {
                return await GetBulletinContent(href, i - 1);
            }
            catch (TimeoutException)
            {
                return await GetBulletinContent(href, i - 1);
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return null;
            }
        }

        /// <summary>
        /// Follows the same pattern as GetBulletinContent, but reads the div whose class contains
        /// 'msncontent', with href appended to site in the same way.
        /// </summary>
        public static async Task<string> GetNoticeContent(string href, int i = 3)
        {
            if (!await VerifyLoginState() || i <= 0) return null;
            try
            {
                var page = await (await client.GetAsync(site + href)).Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(page);
                return doc.DocumentNode.SelectSingleNode("//div[contains(@class, 'msncontent')]").InnerHtml;
            }
            catch (TaskCanceledException)
            {
                return await GetNoticeContent(href, i - 1);
            }
            catch (TimeoutException)
            {
                return await GetNoticeContent(href, i - 1);
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return null;
            }
        }

        public static async Task<ProfileInfo> GetUserInfo(int i = 3)
        {
            // Both cancellation and timeout use up the retry budget, so this method stops after
            // three failures.
            if (!await VerifyLoginState() || i <= 0) return null;
            try
            {
                var page = await (await client.GetAsync(site + "/user/" + userID + "/")).Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(page);
                var datas = doc.DocumentNode.SelectSingleNode("//div[@class='sname']").InnerText;
                var nameNoSplit = doc.DocumentNode.SelectSingleNode("//div[@class='t_16 b engnem']").InnerText;
                // The sname text is split on double &nbsp;, as in GetProfile. Here all three parts
                // are required: fewer parts throws, which is reported and gives null.
                var data = datas.Split(new string[] { "&nbsp;&nbsp;" }, StringSplitOptions.None);
                ProfileInfo profile = new ProfileInfo();
                // Mobile and email come from the first 'skauyv t_center' div, and the personal
                // fields from the second. All of them are read by fixed child indexes, and those
                // indexes count text nodes too.
                var datam = doc.DocumentNode.SelectNodes("//div[@class='skauyv t_center']");
                profile.Name = nameNoSplit;
                profile.Number = data[0].Split(new[] { '(', ')' })[1];
                profile.House = data[1];
                profile.Class = data[2];
                profile.Mobile = datam[0].ChildNodes[1].InnerText;
                profile.Email = datam[0].ChildNodes[4].InnerText;
                //Note that there is more information of parents, but as we are not parents we are not processing them
                //The tag was much irregular, so I used this method instead of XPath like before
                var childnodes = datam[1].ChildNodes;
                profile.PlaceOfIssues = childnodes[1].ChildNodes[1].InnerText;
                profile.HomeAddress = childnodes[1].ChildNodes[3].InnerText;
                profile.Birthday = childnodes[3].ChildNodes[1].InnerText;
                profile.ID = childnodes[3].ChildNodes[3].InnerText;
                profile.HealthInfo = childnodes[3].ChildNodes[7].InnerText;
                return profile;
            }
            catch (TaskCanceledException)
            {
                return await GetUserInfo(i - 1);
            }
            catch (TimeoutException)
            {
                return await GetUserInfo(i - 1);
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return null;
            }
        }

        /// <summary>
        /// Reads the first 'mark_tabl a12' table on the ECA page. Cells 1 to 3 of each row give
        /// day, name and teacher, and every later cell is one session's attendance, dated by its
        /// title attribute.
        /// </summary>
        public static async Task<List<ECA>> GetECAAttendance(int i = 3)
        {
            if (!await VerifyLoginState() || i <= 0) return null;
            try
            {
                var strings = await (await client.GetAsync(site + "/user/" + userID + "/ecaclass/student/" + userID + "/")).Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(strings);
                var rows = doc.DocumentNode.SelectNodes("//table[@class='mark_tabl a12']")[0].SelectNodes("./tr");
                rows.RemoveAt(0);
                var result = new List<ECA>();
                foreach (var row in rows)
                {
                    ECA eca = new ECA();
                    var cells = row.SelectNodes("./td");
                    // Rows with fewer than four cells are skipped, as cell 3 is read.
                    if (cells != null && cells.Count >= 4)
                    {
                        eca.day = ProcessImproperString(cells[1].InnerText);
                        eca.name = ProcessImproperString(cells[2].InnerText);
                        eca.teacher = ProcessImproperString(cells[3].InnerText);
                        // The first four cells are removed, so the loop below sees only the
                        // attendance cells.
                        cells.RemoveAt(0); //Date index start from 0
                        cells.RemoveAt(0);
                        cells.RemoveAt(0);
                        cells.RemoveAt(0);
                        foreach (var td in cells)
                        {
                            ECAAttendance attendance = new ECAAttendance();
                            // A cell with three or more child nodes must hold an img whose alt
                            // text is the state; a cell with fewer child nodes counts as
                            // "Unrecorded". A missing img in such a cell throws and fails the
                            // whole call, returning null.
                            if (td.ChildNodes.Count >= 3)
                            {
                                HtmlNode img = td.SelectSingleNode("./img");
                                attendance.date = td.GetAttributeValue("title", "unknown");
                                attendance.state = img.GetAttributeValue("alt", "Unrecorded");
                            }
                            else
                            {
                                attendance.date = td.GetAttributeValue("title", "unknown");
                                attendance.state = "Unrecorded";
                            }
                            eca.attendance.Add(attendance);
                        }
                        result.Add(eca);
                    }
                }
                return result;
            }
            catch (TaskCanceledException)
            {
                return await GetECAAttendance(i - 1);
            }
            catch (TimeoutException)
            {
                return await GetECAAttendance(i - 1);
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return null;
            }
        }

        public static async Task<List<Leave>> GetLeave(int i = 3)
        {
            if (!await VerifyLoginState() || i <= 0) return new List<Leave>();
            try
            {
                var strings = await (await client.GetAsync(site + "/user/" + userID + "/studentleave/list/ps/")).Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(strings);
                var result = new List<Leave>();
                var rows = doc.DocumentNode.SelectNodes("//tr");
                // The first row of the whole page is the header. Rows with fewer than eight cells
                // are skipped, as data[7] is read.
                rows.RemoveAt(0); //Index row
                foreach (var row in rows)
                {
                    // A row with no td cells leaves data null, so the call fails and returns an
                    // empty list. Cells 0, 1 and 6 are not read.
                    var data = row.SelectNodes("./td");
                    if (data.Count >= 8)
                    {
                        Leave leave = new Leave();
                        leave.fromdate = ProcessImproperString(data[2].InnerText);
                        leave.todate = ProcessImproperString(data[3].InnerText);
                        leave.applicationdate = ProcessImproperString(data[4].InnerText);
                        leave.duration = ProcessImproperString(data[5].InnerText);
                        leave.state = ProcessImproperString(data[7].InnerText);
                        result.Add(leave);
                    }
                }
                return result;
            }
            catch (TaskCanceledException)
            {
                return await GetLeave(i - 1);
            }
            catch (TimeoutException)
            {
                return await GetLeave(i - 1);
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return new List<Leave>();
            }
        }

        /// <summary>
        /// Asks for the summary of the school year that began in the most recent August, computed
        /// as in GetTimetable. In the second table, a row with five or more cells starts a new
        /// strand named by its first cell, and each row with at least four cells adds one
        /// substrand.
        /// </summary>
        public static async Task<List<AchivementStrand>> GetGlobalCitizenship(int i = 3)
        {
            if (!await VerifyLoginState() || i <= 0)
                return new List<AchivementStrand>();
            try
            {
                int year = DateTime.Now.Year - 1;
                if (DateTime.Now.Month >= 8) year++;
                var strings = await (await client.GetAsync($"{site}/user/{userID}/achievement/summary_detail_print/{year}/")).Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(strings);
                var result = new List<AchivementStrand>();
                var rows = doc.DocumentNode.SelectNodes("//table")[1].SelectNodes("./tr");
                rows.RemoveAt(0);
                AchivementStrand achivementStrand = null;
                foreach (var row in rows.ToList())
                {
                    var data = row.SelectNodes("./td");
                    if (data != null && data.Count > 3)
                    {
                        if (data.Count >= 5)
                        {
                            if (achivementStrand != null)
                                result.Add(achivementStrand);
                            achivementStrand = new AchivementStrand();
                            achivementStrand.name = ProcessImproperString(data[0].InnerText);
                            // Removing the name cell shifts the remaining cells, so both row
                            // shapes read level, involvement, value and total from indexes 0 to 3.
                            // A four-cell row that comes before any five-cell row has no strand
                            // yet, throws, and fails the call with an empty list.
                            data.RemoveAt(0);
                        }
                        AchivementSubstand achivement = new AchivementSubstand();
                        achivement.level = ProcessImproperString(data[0].InnerText);
                        achivement.involvement = ProcessImproperString(data[1].InnerText);
                        achivement.value = ProcessImproperString(data[2].InnerText);
                        achivement.total = ProcessImproperString(data[3].InnerText);
                        achivementStrand.substands.Add(achivement);
                    }
                }
                //Collecting Academic Achivement Data
                var lastRow = rows.LastOrDefault();
                if (lastRow != null)
                {
                    var total = lastRow.SelectNodes("./td");
                    achivementStrand = new AchivementStrand();
                    AchivementSubstand totalAchivement = new AchivementSubstand();
                    totalAchivement.level = "Academic Total";
                    totalAchivement.total = ProcessImproperString(total[1].InnerText);
                    achivementStrand.substands.Add(totalAchivement);
                    result.Add(achivementStrand);
                }

                return result;
            }
            catch (TaskCanceledException)
            {
                return await GetGlobalCitizenship(i - 1);
            }
            catch (TimeoutException)
            {
                return await GetGlobalCitizenship(i - 1);
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return new List<AchivementStrand>();
            }
        }
        
        /// <summary>
        /// Posts the same 'sid' and school year as GetTimetable to the course-detail address and
        /// reads the HTML in the JSON field 'html_str'. The first row and the last two rows are
        /// removed, and every remaining row with more than two cells gives a course name and
        /// teacher from cells 1 and 2. Fewer than three rows throws, which gives an empty list.
        /// </summary>
        public static async Task<List<Course>> GetCourseInfo(int i=3)
        {
            if (!await VerifyLoginState() || i <= 0) return new List<Course>();
            try
            {
                List<Course> courses=new List<Course>();
                Dictionary<string, string> values = new Dictionary<string, string>
                {
                    { "sid", userID.Substring(1) },
                };
                int year = DateTime.Now.Year;
                if (DateTime.Now.Month < 8) year--;
                values.Add("theyear", year.ToString());
            
                var response = await client.PostAsync(site + "/user/getstudentcoursedetail/", new FormUrlEncodedContent(values));
                var str = await response.Content.ReadAsStringAsync();
                var obj = (JObject)JsonConvert.DeserializeObject(str);
                var resp = (string)obj["html_str"];
                HtmlDocument doc=new HtmlDocument();
                doc.LoadHtml(resp);
                var rows=doc.DocumentNode.SelectNodes("//tr");
                rows.RemoveAt(0);
                rows.RemoveAt(rows.Count-1);
                rows.RemoveAt(rows.Count-1);
                foreach (var ele in rows)
                {
                    var columns=ele.SelectNodes(".//td");
                    if (columns.Count>2)
                    {
                        courses.Add(new Course()
                        {
                            name= columns[1].InnerText,
                            teacher = columns[2].InnerText
                        });
                    }
                }
                return courses;
            }
            catch (TaskCanceledException)
            {
                return await GetCourseInfo(i - 1);
            }
            catch (TimeoutException)
            {
                return await GetCourseInfo(i - 1);
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return new List<Course>();
            }
        }


        /// <summary>
        /// Maps a period name from ParseTimetable to a fixed start and end time of day, and the
        /// result depends only on ID. Adjacent periods such as 1 and 2 share the 08:50 boundary, so
        /// merged lessons stay continuous. "Lunchtime" is 12:40 to 13:30, and any name not listed
        /// gets 21:00 to 23:00.
        /// </summary>
        public static Tuple<TimeSpan, TimeSpan> GetPeriodByIndex(string Grade, string ID)
        {
            switch (ID)
            {
                //1st
                case "1":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(8, 10, 0), new TimeSpan(8, 50, 0));
                //2nd
                case "2":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(8, 50, 0), new TimeSpan(9, 30, 0));
                //3rd
                case "3":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(9, 40, 0), new TimeSpan(10, 20, 0));
                //4th
                case "4":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(10, 20, 0), new TimeSpan(11, 0, 0));
                //5th
                case "5":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(11, 20, 0), new TimeSpan(12, 0, 0));
                //6th
                case "6":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(12, 0, 0), new TimeSpan(12, 40, 0));
                //Lunch
                case "Lunchtime":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(12, 40, 0), new TimeSpan(13, 30, 0));
                //7th
                case "7":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(13, 40, 0), new TimeSpan(14, 20, 0));
                //8th
                case "8":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(14, 20, 0), new TimeSpan(15, 0, 0));
                //9th
                case "9":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(15, 10, 0), new TimeSpan(15, 50, 0));
                //10th
                case "10":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(15, 50, 0), new TimeSpan(16, 30, 0));

                //11th
                case "11":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(16, 30, 0), new TimeSpan(17, 30, 0));
                //12th
                case "12":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(17, 30, 0), new TimeSpan(18, 30, 0));
                //13th
                case "13":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(19, 0, 0), new TimeSpan(20, 0, 0));
                //14th
                case "14":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(20, 0, 0), new TimeSpan(21, 0, 0));
                case "15":
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(20, 0, 0), new TimeSpan(21, 0, 0));
                default:
                    return new Tuple<TimeSpan, TimeSpan>(new TimeSpan(21, 0, 0), new TimeSpan(23, 0, 0));
            }
        }

        /// <summary>
        /// Splits on '-' and parses both sides with TimeSpan.Parse, which accepts surrounding
        /// spaces, so "08:10 - 08:50" gives 08:10 and 08:50. Text after a second '-' is ignored,
        /// and a string without '-' throws IndexOutOfRangeException.
        /// </summary>
        public static Tuple<TimeSpan, TimeSpan> GetPeriodByString(string timeString)
        {
            //08:10 - 08:50
            var times = timeString.Split('-');
            var timeStart = times[0];
            var timeEnd = times[1];
            return new Tuple<TimeSpan, TimeSpan>(TimeSpan.Parse(timeStart), TimeSpan.Parse(timeEnd));
        }

        /// <summary>
        /// Maps text that starts with a weekday name to 0 (Monday) through 4 (Friday), the
        /// numbering ParseTimetable uses. Matching is case-sensitive and looks only at the first
        /// one or two characters, and strings shorter than six characters give -1. "Tuesday" gives
        /// 1, "Thursday" gives 3, and both "Saturday" and a bare "Tue" give -1.
        /// </summary>
        public static int GetDayOfWeekFromStartOfString(string dateString)
        {
            if (dateString.Length < 6) return -1;
            switch (dateString[0])
            {
                case 'T':
                    switch (dateString[1])
                    {
                        case 'h': //Thu
                            return 3;
                        case 'u': //Tue
                            return 1;
                    }
                    return -1;
                case 'M':
                    return 0;
                case 'W':
                    return 2;
                case 'F':
                    return 4;
                default:
                    return -1;

            }
        }

        /// <summary>
        /// In the curriculum table, a row's first cell names the day and its second cell holds one
        /// session per line. Lines starting with "MR" become morning registration Sessions keyed by
        /// day, and a later MR line for the same day replaces an earlier one. Every exception ends
        /// the parse and returns what was collected so far; only ArgumentOutOfRangeException goes
        /// unreported.
        /// </summary>
        public static async Task<Dictionary<int, Session>> FetchMorningRegistration()
        {
            var res = new Dictionary<int, Session>();
            try
            {
                if (!await VerifyLoginState()) return res;
                var url = site + "/user/" + userID + "/curriculum/";
                var strings = await (await client.GetAsync(url)).Content.ReadAsStringAsync();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(strings);
                // A page without the table leaves tbody null, which is reported and returns the
                // empty dictionary.
                var tbody = doc.DocumentNode.SelectSingleNode("//table[@class=\"mark_tabl a12\"]");
                var trs = tbody.SelectNodes("tr");
                // Only tabs and newlines are trimmed, not spaces, so a line must begin exactly
                // with "MR" once those are removed.
                char[] split = new[] { '\t', '\n' };
                foreach (var tr in trs)
                {
                    var cells = tr.SelectNodes("td");
                    if (cells != null)
                    {
                        string colFirst = cells[0].InnerText.Trim(split);
                        var data = cells[1].InnerText;
                        var daysess = data.Split("\n");
                        foreach (var item in daysess)
                        {

                            var cutSess = item.Trim(split);
                            if (cutSess.StartsWith("MR"))
                            {
                                // A day name that cannot be read gives -1, and the session is
                                // still stored under that key.
                                int day = GetDayOfWeekFromStartOfString(colFirst);
                                // The time is taken from inside the first parentheses. For
                                // example, "MR (08:00-08:10) (R1)" gives 08:00–08:10, and the room
                                // becomes "R1" from the last parentheses. The class follows the
                                // last "-" after the time, so "MR (08:00-08:10) MR-10A (R1)" gives 10A.
                                Tuple<TimeSpan, TimeSpan> ti = GetPeriodByString(cutSess.Split(')').First().Split('(').Last());
                                Session session = new Session
                                {
                                    Name = cutSess,
                                    day = day,
                                    subjectName = "Morning Registration",
                                    className = cutSess.Substring(cutSess.IndexOf(')') + 1).Split('-').Last().Split('(').First().TrimEnd(' '),
                                    startTime = ti.Item1,
                                    endTime = ti.Item2,
                                    teacher = "FT",
                                    classroom = cutSess.Split("(").Last().TrimEnd(')')
                                };
                                res[day] = session;

                            }
                        }
                    }
                }
                return res;
            }
            catch (ArgumentOutOfRangeException)
            {
                return res;
            }
            catch (Exception e)
            {
                Diagnostics.ReportError(e);
                return res;
            }

        }

    }
}
