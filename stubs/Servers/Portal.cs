// Stand-in for the school portal and the app's backend: the portal part. Login with a salted MD5,
// sessions by cookie, and every page in the HTML shape its parser in CMS.cs reads. Pages are built
// with "\n" line endings on purpose: several parsers count whitespace text nodes.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using static VelleVan.Servers.Routes;

namespace VelleVan.Servers
{
    public class Portal
    {
        const string Cookie = "SESSIONID";
        const int HomeworkPerPage = 5;
        const int BulletinsPerPage = 10;
        static readonly string[] DayNames = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday" };
        static readonly string[] DayKeys = { "M", "Tu", "W", "Th", "F" };
        static readonly string[] Periods = { "1", "2", "3", "4", "5", "6", "Lunchtime", "7", "8", "9", "10", "11", "12", "13", "14", "15" };
        // Attendance status in the data file -> colour class of the portal's cell.
        static readonly Dictionary<string, string> StatusClass = new()
        {
            ["sick"] = "yellow", ["unapproved"] = "zhongse", ["approved"] = "blue",
            ["late"] = "late", ["unrecorded"] = "white", ["early"] = "gray",
        };

        readonly SchoolData data;
        readonly State state;

        public Portal(SchoolData data, State state) { this.data = data; this.state = state; }

        public void Map(WebApplication app)
        {
            app.MapGet("/login/", () => Page("Sign in", "<p>Please sign in with the VelleVan app.</p>"));

            Post(app, "/user/encryption/", Encryption);
            Post(app, "/user/interface/app/login_authentication/", LoginAuthentication);

            app.MapGet("/user/{id}/", (HttpContext c, string id) => Html(c, id, Home));
            app.MapGet("/user/{id}/curriculum/", (HttpContext c, string id) => Html(c, id, Curriculum));
            app.MapGet("/user/{id}/assessment/list/", (HttpContext c, string id) => Html(c, id, Assessments));
            app.MapGet("/user/{id}/homework/", (HttpContext c, string id) => Html(c, id, s => Homework(s, 1)));
            app.MapGet("/user/{id}/homework/{page:int}/", (HttpContext c, string id, int page) => Html(c, id, s => Homework(s, page)));
            app.MapGet("/user/{id}/homework/marktofinished/{hid}/", MarkFinished);
            app.MapGet("/user/{id}/attendance/", (HttpContext c, string id) => Html(c, id, Attendance));
            app.MapGet("/user/{id}/student/examtimetable/", (HttpContext c, string id) => Html(c, id, Exams));
            app.MapGet("/user/{id}/ecaclass/student/{sid}/", (HttpContext c, string id, string sid) =>
                sid == id ? Html(c, id, Eca) : Results.NotFound());
            app.MapGet("/user/{id}/report/", (HttpContext c, string id) => Html(c, id, Reports));
            app.MapGet("/user/{id}/report/view/{rid:int}/", (HttpContext c, string id, int rid) => Html(c, id, s => Report(s, rid)));
            app.MapGet("/user/{id}/studentleave/list/ps/", (HttpContext c, string id) => Html(c, id, Leave));
            app.MapGet("/notice/view/{nid:int}/", (HttpContext c, int nid) => Html(c, null, s => Notice(nid)));
            app.MapGet("/bulletin/view/{bid:int}/", (HttpContext c, int bid) => Html(c, null, s => Bulletin(bid)));

            Post(app, "/user/getstudentcourse/", Timetable);
            Post(app, "/user/getstudentcoursedetail/", Courses);
            Post(app, "/user/ajax/get_page_content/", BulletinList);
            Post(app, "/user/getcalendarbyday/", Calendar);
        }

        // ---------- login and sessions ----------

        async Task<IResult> Encryption(HttpContext c)
        {
            // The app sends "psid=s12345" as text/plain, so the raw body is read.
            var body = await new StreamReader(c.Request.Body).ReadToEndAsync();
            var psid = "";
            foreach (var pair in body.Split('&'))
            {
                var kv = pair.Split('=', 2);
                if (kv.Length == 2 && kv[0].Trim() == "psid") psid = Uri.UnescapeDataString(kv[1].Trim());
            }
            var salt = State.RandomHex(16);
            lock (state) state.Salts[psid] = salt;
            return Json(new { info = "", status = "", salt, nosence = "" });
        }

        async Task<IResult> LoginAuthentication(HttpContext c)
        {
            var form = await c.Request.ReadFormAsync();
            string psid = form["psid"], passwd = form["passwd"], signature = form["signature"], timestamp = form["timestamp"];
            if (string.IsNullOrEmpty(timestamp) || !long.TryParse(timestamp, out _))
                return Results.Text("{\"status\":\"error\",\"info\":\"missing timestamp\"}");
            // The app's signing key is a placeholder, so there is no secret to check the signature
            // with: it only has to be there.
            if (string.IsNullOrEmpty(signature))
                return Results.Text("{\"status\":\"error\",\"info\":\"missing signature\"}");

            string salt;
            lock (state)
            {
                state.Salts.TryGetValue(psid ?? "", out salt);
                state.Salts.Remove(psid ?? "");
            }
            var student = data.FindStudent(psid);
            if (salt == null || student == null || passwd != salt + Md5Hex(salt + student.Password))
                return Results.Text("{\"status\":\"error\",\"info\":\"wrong password\"}");

            var session = State.RandomHex(32);
            var ticket = State.RandomHex(32);
            lock (state)
            {
                state.Sessions[session] = student.Id;
                state.Tickets[ticket] = student.Id;
            }
            c.Response.Cookies.Append(Cookie, session, new CookieOptions { Path = "/", HttpOnly = true });
            // The app counts a login as successful only when the body is exactly 175 characters.
            var reply = JsonSerializer.Serialize(new { status = "success", info = "login success", psid = student.Id, ticket });
            return Results.Text(reply.PadRight(175), "application/json");
        }

        static string Md5Hex(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToUpperInvariant();

        /// The student of the session cookie, if it is one of id's (or any student when id is null).
        Student SessionStudent(HttpContext c, string id)
        {
            var cookie = c.Request.Cookies[Cookie];
            if (cookie == null) return null;
            string sid;
            lock (state) state.Sessions.TryGetValue(cookie, out sid);
            if (sid == null || (id != null && sid != id)) return null;
            return data.FindStudent(sid);
        }

        IResult Html(HttpContext c, string id, Func<Student, string> render)
        {
            var student = SessionStudent(c, id);
            if (student == null) return Results.Redirect("/login/");
            var html = render(student);
            return html == null ? Results.NotFound() : Results.Content(html, "text/html; charset=utf-8");
        }

        // ---------- pages ----------

        static string Page(string title, string body) =>
            "<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\">\n<title>" + E(title) + " - School CMS</title>\n</head>\n<body>\n" + body + "\n</body>\n</html>\n";

        /// Escapes the characters that would break the markup. Nothing else: the app reads
        /// InnerText, which does not decode entities.
        static string E(string text) => (text ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");

        static DateTime Day(int offset) => DateTime.Today.AddDays(offset);
        static string Ymd(int offset) => Ymd(Day(offset));
        static string Ymd(DateTime day) => day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// Tests, exams and attendance fall on school days: a Saturday moves back to Friday, a Sunday on to Monday.
        static DateTime SchoolDay(int offset)
        {
            var d = Day(offset);
            return d.DayOfWeek == DayOfWeek.Saturday ? d.AddDays(-1) : d.DayOfWeek == DayOfWeek.Sunday ? d.AddDays(1) : d;
        }

        /// Exam dates count school days (Monday to Friday) from today, so no exam lands on a weekend.
        static DateTime SchoolDaysAhead(int days)
        {
            var d = DateTime.Today;
            while (days > 0)
            {
                d = d.AddDays(1);
                if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday) days--;
            }
            return d;
        }

        /// An ECA session falls on its activity's weekday, in the week of its offset.
        static DateTime EcaDay(int offset, string dayName)
        {
            var d = Day(offset);
            var want = Array.IndexOf(DayNames, dayName);
            return want < 0 ? d : d.AddDays(want - ((int)d.DayOfWeek + 6) % 7);
        }

        /// The user home page: profile (GetProfile), personal info (GetUserInfo), notices (GetNotice)
        /// and links for the app's "Web CMS" screen.
        string Home(Student s)
        {
            var b = new StringBuilder();
            b.Append("<h1>Welcome, ").Append(E(s.Name)).Append("</h1>\n");
            b.Append("<div class=\"hb t_12\"><span>").Append(E(s.Name)).Append("</span></div>\n");
            b.Append("<div class=\"sname\">").Append(E(s.Name)).Append(" (").Append(s.Number).Append(")&nbsp;&nbsp;")
                .Append(E(s.House)).Append("&nbsp;&nbsp;").Append(E(s.Class)).Append("</div>\n");
            b.Append("<div class=\"cta\">Graduation ").Append(s.Graduation).Append("</div>\n");
            b.Append("<div class=\"t_16 b engnem\">").Append(E(s.Name)).Append("</div>\n");
            // Read by child position: [1] mobile, [4] e-mail, with no whitespace in between.
            b.Append("<div class=\"skauyv t_center\"><b>Mobile:</b><span>").Append(E(s.Mobile)).Append("</span><b>E-mail:</b><i></i><span>")
                .Append(E(s.Email)).Append("</span></div>\n");
            // Read as children [1] and [3] (divs between whitespace), each read as spans [1], [3], ...
            b.Append("<div class=\"skauyv t_center\">\n");
            b.Append("<div>\n<span title=\"Place of issue\">").Append(E(s.PlaceOfIssue)).Append("</span>\n<span title=\"Home address\">")
                .Append(E(s.HomeAddress)).Append("</span>\n</div>\n");
            b.Append("<div>\n<span title=\"Birthday\">").Append(Ymd(s.Birthday)).Append("</span>\n<span title=\"ID\">").Append(E(s.IdNumber))
                .Append("</span>\n<span title=\"Student number\">").Append(s.Number).Append("</span>\n<span title=\"Health\">")
                .Append(E(s.HealthInfo)).Append("</span>\n</div>\n");
            b.Append("</div>\n");
            b.Append("<h2>Notices</h2>\n<div id=\"cms-home-mytjgg-block\">\n");
            foreach (var n in data.Notices.OrderBy(n => -n.Date))
            {
                // Seven child nodes: the title span is [3] (text starts with a newline, the link is
                // its child [1]) and the date span is [5].
                b.Append("<div class=\"notice\">\n<span>*</span>\n<span>\n<a href=\"/notice/view/").Append(n.Id).Append("/\">").Append(E(n.Title))
                    .Append("</a></span>\n<span>").Append(Day(n.Date).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture)).Append("&nbsp;</span>\n</div>\n");
            }
            b.Append("</div>\n");
            b.Append("<h2>Pages</h2>\n<ul class=\"menu\">\n");
            var u = "/user/" + s.Id + "/";
            foreach (var (href, text) in new[] {
                (u + "curriculum/", "Curriculum"), (u + "homework/", "Homework"), (u + "assessment/list/", "Assessments"),
                (u + "student/examtimetable/", "Exam timetable"), (u + "attendance/", "Attendance"),
                (u + "ecaclass/student/" + s.Id + "/", "ECA and activities"), (u + "report/", "Reports"),
                (u + "studentleave/list/ps/", "Leave") })
                b.Append("<li><a href=\"").Append(href).Append("\">").Append(text).Append("</a></li>\n");
            b.Append("</ul>");
            return Page(s.Name, b.ToString());
        }

        /// Morning registration (FetchMorningRegistration): the first "mark_tabl a12" table, direct
        /// tr children, td0 = full day name, td1 = lines split on "\n"; the line starting with "MR"
        /// is "MR (start-end) MR-class (room)": the app reads the class after the last "-".
        string Curriculum(Student s)
        {
            var b = new StringBuilder("<table class=\"mark_tabl a12\">\n<tr><th>Day</th><th>Sessions</th></tr>\n");
            for (int d = 0; d < 5; d++)
            {
                b.Append("<tr><td>").Append(DayNames[d]).Append("</td><td>\n");
                if (data.MorningRegistration.TryGetValue(DayNames[d], out var mr))
                    b.Append("MR (").Append(E(mr.Time)).Append(") MR-").Append(E(s.Class)).Append(" (").Append(E(mr.Room)).Append(")<br>\n");
                if (data.Timetable.TryGetValue(DayNames[d], out var cells))
                    foreach (var p in Periods)
                        if (cells.TryGetValue(p, out var cell))
                            b.Append("Period ").Append(p).Append(": ").Append(E(cell.Name)).Append(" (").Append(E(cell.Room)).Append(")<br>\n");
                b.Append("</td></tr>\n");
            }
            b.Append("</table>");
            return Page("Curriculum", b.ToString());
        }

        /// Timetable (ParseTimetable): JSON with "grade" and all 85 keys M/Tu/W/Th/F + period.
        async Task<IResult> Timetable(HttpContext c)
        {
            var s = SessionStudent(c, null);
            if (s == null) return Results.Redirect("/login/");
            var form = await c.Request.ReadFormAsync();
            if (form["sid"] != s.Number) return Results.StatusCode(403);
            var result = new Dictionary<string, string> { ["grade"] = new string(s.Class.TakeWhile(char.IsDigit).ToArray()) };
            for (int d = 0; d < 5; d++)
            {
                data.Timetable.TryGetValue(DayNames[d], out var cells);
                foreach (var p in Periods)
                {
                    Cell cell = null;
                    cells?.TryGetValue(p, out cell);
                    result[DayKeys[d] + p] = cell == null ? "" : CellHtml(cell);
                }
            }
            return Json(result);
        }

        /// A plain cell is "<div>Name<br>(room) (teacher)</div>"; a two-slot cell is a div with class
        /// "isntw" for the regular slot and a second div for the alternative, each with a 4th child
        /// (the span with the code).
        static string CellHtml(Cell cell)
        {
            string Slot(Cell x, string cls, bool code) =>
                "<div" + cls + ">" + E(x.Name) + "<br>(" + E(x.Room) + ") (" + E(x.Teacher) + ")" + (code ? "<span>" + E(x.Code) + "</span>" : "") + "</div>";
            return cell.Alt == null ? Slot(cell, "", false) : Slot(cell, " class=\"isntw\"", true) + Slot(cell.Alt, "", true);
        }

        /// Assessments (GetAssessments): every tr has tds; the header row's first cell is "Date of
        /// assessment"; a subject row's first cell has attributes; test rows have 7 cells and a bgcolor.
        string Assessments(Student s)
        {
            var b = new StringBuilder("<table class=\"mark_tabl a12\">\n");
            b.Append("<tr><td>Date of assessment</td><td>Teacher</td><td>Name</td><td>Type</td><td>Score</td><td>Full marks</td><td>Average</td></tr>\n");
            foreach (var subject in data.Assessments)
            {
                b.Append("<tr><td colspan=\"7\" class=\"subject\">").Append(E(subject.Subject)).Append("</td></tr>\n");
                foreach (var t in subject.Tests.OrderByDescending(t => t.Date))
                {
                    var good = double.TryParse(t.Score, NumberStyles.Float, CultureInfo.InvariantCulture, out var score)
                               && double.TryParse(t.Avg, NumberStyles.Float, CultureInfo.InvariantCulture, out var avg) && score >= avg;
                    b.Append("<tr bgcolor=\"").Append(good ? "#76EE00" : "#FFF68F").Append("\"><td>").Append(Ymd(SchoolDay(t.Date))).Append("</td><td>")
                        .Append(E(t.Teacher)).Append("</td><td>").Append(E(t.Name)).Append("</td><td>").Append(E(t.Type)).Append("</td><td>")
                        .Append(E(t.Score)).Append("</td><td>").Append(E(t.Max)).Append("</td><td>").Append(E(t.Avg)).Append("</td></tr>\n");
                }
            }
            b.Append("</table>");
            return Page("Assessments", b.ToString());
        }

        List<HomeworkItem> OpenHomework(Student s)
        {
            lock (state)
                return data.Homework.Where(h => !state.IsFinished(s.Id, h.Id)).OrderBy(h => h.Due).ThenBy(h => h.Id).ToList();
        }

        /// Homework (GetHomeworkByPage / GetHomeworkTotal): a "mark_tabl a12" table whose row 0 is the
        /// header and whose other rows have 8 tds (td1 "n&nbsp;&nbsp;course", td7 span id
        /// "done_ID"); the second div.top10 holds one link per page, root-relative.
        string Homework(Student s, int page)
        {
            var open = OpenHomework(s);
            var pages = Math.Max(1, (open.Count + HomeworkPerPage - 1) / HomeworkPerPage);
            var b = new StringBuilder();
            b.Append("<div class=\"top10\">Open homework: ").Append(open.Count).Append("</div>\n");
            b.Append("<table class=\"mark_tabl a12\">\n<tr><th>No.</th><th>Course</th><th>Teacher</th><th>Homework</th><th>Kind</th><th>Due</th><th>Added</th><th>Finished</th></tr>\n");
            int n = (page - 1) * HomeworkPerPage;
            foreach (var h in open.Skip(Math.Max(0, n)).Take(page >= 1 ? HomeworkPerPage : 0))
            {
                n++;
                b.Append("<tr><td>").Append(n).Append("</td><td>").Append(n).Append("&nbsp;&nbsp;").Append(E(h.Course)).Append("</td><td>")
                    .Append(E(h.Teacher)).Append("</td><td>").Append(E(h.Title)).Append("</td><td>").Append(E(h.Kind)).Append("</td><td>")
                    .Append(Ymd(h.Due)).Append("</td><td>").Append(Ymd(h.Added)).Append("</td><td><span id=\"done_").Append(h.Id)
                    .Append("\"><a href=\"/user/").Append(s.Id).Append("/homework/marktofinished/").Append(h.Id).Append("/\">Mark as finished</a></span></td></tr>\n");
            }
            b.Append("</table>\n<div class=\"top10\">");
            for (int p = 1; p <= pages; p++)
                b.Append("<a href=\"/user/").Append(s.Id).Append("/homework/").Append(p).Append("/\">").Append(p).Append("</a>");
            b.Append("</div>");
            return Page("Homework", b.ToString());
        }

        IResult MarkFinished(HttpContext c, string id, string hid)
        {
            var s = SessionStudent(c, id);
            if (s == null) return Results.Redirect("/login/");
            if (!int.TryParse(hid, out var homeworkId) || data.Homework.All(h => h.Id != homeworkId)) return Results.NotFound();
            lock (state)
            {
                if (!state.Finished.TryGetValue(s.Id, out var set)) state.Finished[s.Id] = set = new HashSet<int>();
                set.Add(homeworkId);
                state.Save();
            }
            return Results.Text("ok");
        }

        /// Attendance (GetAttendance): the second table of the page; its first and last tr are
        /// dropped; each day row has td.tafeyl_ay for the number and for the date (spans
        /// "Ddd_yyyy" and "MM-dd"), and one "tafeyl_ay colour" cell with a font per record.
        string Attendance(Student s)
        {
            var maxPeriod = Math.Max(8, data.Attendance.Select(a => a.Period).DefaultIfEmpty(0).Max());
            var b = new StringBuilder("<table class=\"filter\"><tr><td>Term: current</td></tr></table>\n<table class=\"mark_tabl a12\">\n<tr><th>No.</th><th>Date</th>");
            for (int p = 1; p <= maxPeriod; p++) b.Append("<th>").Append(p).Append("</th>");
            b.Append("</tr>\n");
            int n = 0;
            foreach (var day in data.Attendance.GroupBy(a => SchoolDay(a.Date)).OrderByDescending(g => g.Key))
            {
                var date = day.Key;
                b.Append("<tr><td class=\"tafeyl_ay\">").Append(++n).Append("</td><td class=\"tafeyl_ay\"><span>")
                    .Append(date.ToString("ddd_yyyy", CultureInfo.InvariantCulture)).Append("</span><span>")
                    .Append(date.ToString("MM-dd", CultureInfo.InvariantCulture)).Append("</span></td>");
                for (int p = 1; p <= maxPeriod; p++)
                {
                    var rec = day.FirstOrDefault(a => a.Period == p);
                    if (rec != null && StatusClass.TryGetValue(rec.Status, out var cls))
                        b.Append("<td class=\"tafeyl_ay ").Append(cls).Append("\"><font>").Append(E(rec.Subject)).Append("</font></td>");
                    else
                        b.Append("<td></td>");
                }
                b.Append("</tr>\n");
            }
            b.Append("<tr><td colspan=\"").Append(maxPeriod + 2).Append("\">Yellow: sick, brown: unapproved, blue: approved, orange: late, white: unrecorded, gray: left early</td></tr>\n</table>");
            return Page("Attendance", b.ToString());
        }

        /// Exams (GetExamTimetable): rows tr[@class=""] with 7 tds; td3 "Ddd&nbsp;&nbsp;&nbsp;&nbsp;yyyy-MM-dd".
        string Exams(Student s)
        {
            var b = new StringBuilder("<table class=\"mark_tabl a12\">\n<tr class=\"title\"><th>No.</th><th>Code</th><th>Subject</th><th>Date</th><th>Time</th><th>Room</th><th>Seat</th></tr>\n");
            int n = 0;
            foreach (var x in data.Exams.OrderBy(x => x.Date).ThenBy(x => x.Time))
                b.Append("<tr class=\"\"><td>").Append(++n).Append("</td><td>").Append(E(x.Code)).Append("</td><td>").Append(E(x.Subject))
                    .Append("</td><td>").Append(SchoolDaysAhead(x.Date).ToString("ddd", CultureInfo.InvariantCulture)).Append("&nbsp;&nbsp;&nbsp;&nbsp;")
                    .Append(Ymd(SchoolDaysAhead(x.Date))).Append("</td><td>").Append(E(x.Time)).Append("</td><td>").Append(E(x.Room)).Append("</td><td>")
                    .Append(E(x.Seat)).Append("</td></tr>\n");
            b.Append("</table>");
            return Page("Exam timetable", b.ToString());
        }

        /// ECA and activities: first "mark_tabl a12" table = ECA (GetECAAttendance: td1 day, td2 name,
        /// td3 teacher, then one td per session with @title date and, when recorded, a direct
        /// img whose alt is the state, between newlines); second = activity records (GetActivity:
        /// 9 tds each preceded by a newline, so td8 is child node 17).
        string Eca(Student s)
        {
            var b = new StringBuilder("<h2>ECA</h2>\n<table class=\"mark_tabl a12\">\n<tr><th>No.</th><th>Day</th><th>Activity</th><th>Teacher</th><th>Sessions</th></tr>\n");
            int n = 0;
            foreach (var eca in data.Eca)
            {
                b.Append("<tr><td>").Append(++n).Append("</td><td>").Append(E(eca.Day)).Append("</td><td>").Append(E(eca.Name)).Append("</td><td>")
                    .Append(E(eca.Teacher)).Append("</td>");
                foreach (var session in eca.Sessions.OrderBy(x => x.Date))
                {
                    b.Append("<td title=\"").Append(Ymd(EcaDay(session.Date, eca.Day))).Append("\">");
                    if (!string.IsNullOrEmpty(session.State))
                        b.Append("\n<img alt=\"").Append(E(session.State)).Append("\" src=\"/images/").Append(session.State.ToLowerInvariant()).Append(".png\">\n");
                    b.Append("</td>");
                }
                b.Append("</tr>\n");
            }
            b.Append("</table>\n<h2>Activity records</h2>\n<table class=\"mark_tabl a12\">\n<tr><th>No.</th><th>Date</th><th>Type</th><th>Kind</th><th>Teacher</th><th>Recorder</th><th>Count</th><th>Time</th><th>Remark</th></tr>\n");
            n = 0;
            foreach (var a in data.Activities.OrderByDescending(a => a.Date))
            {
                b.Append("<tr>");
                foreach (var cell in new[] { (++n).ToString(), Ymd(a.Date), a.Type, a.Kind, a.Teacher, a.Recorder, a.Count, a.Timespan, a.Remark })
                    b.Append("\n<td>").Append(E(cell)).Append("</td>");
                b.Append("\n</tr>\n");
            }
            b.Append("</table>");
            return Page("ECA", b.ToString());
        }

        /// Reports (GetReportList): the first "mark_tabl a12" table is the header; then one table per
        /// report, with one tr whose child nodes [3] (a td starting with the link) and [5] (the date).
        string Reports(Student s)
        {
            var b = new StringBuilder("<table class=\"mark_tabl a12\"><tr><th>No.</th><th>Report</th><th>Date</th></tr></table>\n");
            int n = 0;
            foreach (var r in data.Reports.OrderByDescending(r => r.Date))
                b.Append("<table class=\"mark_tabl a12\">\n<tr>\n<td>").Append(++n).Append("</td>\n<td><a href=\"/user/").Append(s.Id)
                    .Append("/report/view/").Append(r.Id).Append("/\">").Append(E(r.Title)).Append("</a></td>\n<td>").Append(Ymd(r.Date))
                    .Append("</td>\n</tr>\n</table>\n");
            return Page("Reports", b.ToString());
        }

        /// Report detail (GetReport): per subject a div.tlisttop_x (children [1] "subject&nbsp;grade",
        /// [5] "Lv:level&nbsp;Sc:score") followed by a div "hb top5" (child [1] "Avg:average", and
        /// the comment div "TC:comment").
        string Report(Student s, int id)
        {
            var r = data.Reports.FirstOrDefault(x => x.Id == id);
            if (r == null) return null;
            var b = new StringBuilder("<h1>").Append(E(r.Title)).Append("</h1>\n<p>").Append(E(s.Name)).Append(", ").Append(Ymd(r.Date)).Append("</p>\n");
            foreach (var x in r.Subjects)
            {
                b.Append("<div class=\"tlisttop_x\">\n<span>").Append(E(x.Subject)).Append("&nbsp;").Append(E(x.Grade)).Append("</span>\n<span>")
                    .Append(E(r.Title)).Append("</span>\n<span>Lv:").Append(E(x.Level)).Append("&nbsp;Sc:").Append(E(x.Score)).Append("</span>\n</div>\n");
                b.Append("<div class=\"hb top5\">\n<div>Avg:").Append(E(x.Average)).Append("</div>\n<div class=\"t_12 dapyeve top5 m_bottom10\">TC:")
                    .Append(E(x.Comment)).Append("</div>\n</div>\n");
            }
            return Page(r.Title, b.ToString());
        }

        /// Leave history (GetLeave): every tr of the page after the first has 8 tds; from/to are
        /// "yyyy-MM-dd&nbsp;HH:mm".
        string Leave(Student s)
        {
            var b = new StringBuilder("<table class=\"mark_tabl a12\">\n<tr><th>No.</th><th>Type</th><th>From</th><th>To</th><th>Applied</th><th>Duration</th><th>Reason</th><th>State</th></tr>\n");
            int n = 0;
            foreach (var l in data.Leave.OrderByDescending(l => l.From))
                b.Append("<tr><td>").Append(++n).Append("</td><td>").Append(E(l.Type)).Append("</td><td>").Append(Ymd(l.From)).Append("&nbsp;")
                    .Append(E(l.FromTime)).Append("</td><td>").Append(Ymd(l.To)).Append("&nbsp;").Append(E(l.ToTime)).Append("</td><td>")
                    .Append(Ymd(l.Applied)).Append("</td><td>").Append(E(l.Duration)).Append("</td><td>").Append(E(l.Reason)).Append("</td><td>")
                    .Append(E(l.State)).Append("</td></tr>\n");
            b.Append("</table>");
            return Page("Leave", b.ToString());
        }

        /// Notice detail (GetNoticeContent): the inner HTML of div.msncontent.
        string Notice(int id)
        {
            var n = data.Notices.FirstOrDefault(x => x.Id == id);
            return n == null ? null : Page(n.Title, "<h1>" + E(n.Title) + "</h1>\n<p class=\"date\">" + Ymd(n.Date) + "</p>\n<div class=\"msncontent\">" + n.Text + "</div>");
        }

        /// Bulletin detail (GetBulletinContent): the inner HTML of div.cn_div.
        string Bulletin(int id)
        {
            var x = data.Bulletins.FirstOrDefault(b => b.Id == id);
            return x == null ? null : Page(x.Subject, "<h1>" + E(x.Subject) + "</h1>\n<p class=\"date\">" + E(x.Applicant) + ", " + Ymd(x.Date) + "</p>\n<div class=\"cn_div\">" + x.Text + "</div>");
        }

        /// Daily bulletin list (GetDailyBulletin): {"page_content": html}, rows with 8 tds, td7 is a
        /// newline followed by the link.
        async Task<IResult> BulletinList(HttpContext c)
        {
            if (SessionStudent(c, null) == null) return Results.Redirect("/login/");
            var form = await c.Request.ReadFormAsync();
            if (form["Model_kind"] != "daily_bulletin") return Results.Text("");
            if (!int.TryParse(form["page"], out var page) || page < 1) page = 1;
            var b = new StringBuilder("<table class=\"mark_tabl a12\">\n<tr><th>No.</th><th>Applicant</th><th>Subject</th><th>Category</th><th>Inform time</th><th>Created</th><th>Scope</th><th>Link</th></tr>\n");
            int n = (page - 1) * BulletinsPerPage;
            foreach (var x in data.Bulletins.OrderBy(x => -x.Date).Skip(n).Take(BulletinsPerPage))
            {
                var when = Ymd(x.Date) + " " + x.Time;
                b.Append("<tr><td>").Append(++n).Append("</td><td>").Append(E(x.Applicant)).Append("</td><td>").Append(E(x.Subject)).Append("</td><td>")
                    .Append(E(x.Category)).Append("</td><td>").Append(when).Append("</td><td>").Append(when).Append("</td><td>")
                    .Append(E(form["category"])).Append("</td><td>\n<a href=\"/bulletin/view/").Append(x.Id).Append("/\">View</a></td></tr>\n");
            }
            b.Append("</table>");
            return Json(new Dictionary<string, object> { ["page_content"] = b.ToString(), ["page"] = page });
        }

        /// Calendar of one day (GetCalendar): {"calendarinfo": html, "rows": events + 1}; every td is an
        /// event: strong = type, second span = ":: title".
        async Task<IResult> Calendar(HttpContext c)
        {
            if (SessionStudent(c, null) == null) return Results.Redirect("/login/");
            var form = await c.Request.ReadFormAsync();
            if (!DateTime.TryParseExact(form["theday"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                return Results.BadRequest("theday must be yyyy-MM-dd");
            var offset = (int)(day.Date - DateTime.Today).TotalDays;
            var events = data.Calendar.Where(e => e.Date == offset).ToList();
            var b = new StringBuilder();
            if (events.Count > 0)
            {
                b.Append("<table class=\"calendar\">\n");
                foreach (var e in events)
                    b.Append("<tr><td><strong>").Append(E(e.Type)).Append("</strong><span>").Append(E(e.Time)).Append("</span><span>:: ")
                        .Append(E(e.Title)).Append("</span></td></tr>\n");
                b.Append("</table>");
            }
            return Json(new Dictionary<string, object> { ["calendarinfo"] = b.ToString(), ["rows"] = events.Count + 1 });
        }

        /// Course list (GetCourseInfo): {"html_str": html}; the first tr and the last two are not
        /// courses; course rows have td1 name, td2 teacher.
        async Task<IResult> Courses(HttpContext c)
        {
            var s = SessionStudent(c, null);
            if (s == null) return Results.Redirect("/login/");
            var form = await c.Request.ReadFormAsync();
            if (form["sid"] != s.Number) return Results.StatusCode(403);
            var b = new StringBuilder("<table class=\"mark_tabl a12\">\n<tr><th>No.</th><th>Course</th><th>Teacher</th></tr>\n");
            int n = 0;
            foreach (var x in data.Courses)
                b.Append("<tr><td>").Append(++n).Append("</td><td>").Append(E(x.Name)).Append("</td><td>").Append(E(x.Teacher)).Append("</td></tr>\n");
            b.Append("<tr><td colspan=\"3\">Courses: ").Append(n).Append("</td></tr>\n");
            b.Append("<tr><td colspan=\"3\">School year ").Append(E(form["theyear"])).Append("</td></tr>\n</table>");
            return Json(new { html_str = b.ToString() });
        }
    }
}
