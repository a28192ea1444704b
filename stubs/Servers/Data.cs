// Stand-in for the school portal and the app's backend: the data file (data.json) and the state
// kept while the server runs (salts, sessions, tokens, finished homework, chosen themes, gifts,
// leave e-mails). Given a state file, the part a real server keeps (finished homework, chosen
// themes, gifts, leave e-mails) is read from it at start and written to it after each change.
using System.Security.Cryptography;
using System.Text.Json;

namespace VelleVan.Servers
{
    public class Student
    {
        public string Id { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string House { get; set; }
        public string Class { get; set; }
        public int GraduatesInYears { get; set; }
        public bool Capabilities { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string PlaceOfIssue { get; set; }
        public string HomeAddress { get; set; }
        public int Birthday { get; set; }
        public string IdNumber { get; set; }
        public string HealthInfo { get; set; }
        public string Number => Id.Substring(1);
        public int Graduation => DateTime.Today.Year + GraduatesInYears;
    }

    public class Cell
    {
        public string Name { get; set; }
        public string Room { get; set; }
        public string Teacher { get; set; }
        public string Code { get; set; }
        public Cell Alt { get; set; }
    }

    public class Registration { public string Time { get; set; } public string Room { get; set; } }

    public class HomeworkItem
    {
        public int Id { get; set; }
        public string Course { get; set; }
        public string Teacher { get; set; }
        public string Title { get; set; }
        public string Kind { get; set; }
        public int Added { get; set; }
        public int Due { get; set; }
    }

    public class TestItem
    {
        public int Date { get; set; }
        public string Teacher { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Score { get; set; }
        public string Max { get; set; }
        public string Avg { get; set; }
    }

    public class SubjectItem { public string Subject { get; set; } public List<TestItem> Tests { get; set; } = new(); }

    public class ExamItem
    {
        public string Code { get; set; }
        public string Subject { get; set; }
        public int Date { get; set; }
        public string Time { get; set; }
        public string Room { get; set; }
        public string Seat { get; set; }
    }

    public class NoticeItem { public int Id { get; set; } public string Title { get; set; } public int Date { get; set; } public string Text { get; set; } }

    public class BulletinItem
    {
        public int Id { get; set; }
        public string Applicant { get; set; }
        public string Subject { get; set; }
        public string Category { get; set; }
        public int Date { get; set; }
        public string Time { get; set; }
        public string Text { get; set; }
    }

    public class CalendarItem { public int Date { get; set; } public string Type { get; set; } public string Time { get; set; } public string Title { get; set; } }

    public class AttendanceItem { public int Date { get; set; } public int Period { get; set; } public string Subject { get; set; } public string Status { get; set; } }

    public class ActivityItem
    {
        public int Date { get; set; }
        public string Type { get; set; }
        public string Kind { get; set; }
        public string Teacher { get; set; }
        public string Recorder { get; set; }
        public string Count { get; set; }
        public string Timespan { get; set; }
        public string Remark { get; set; }
    }

    public class EcaSession { public int Date { get; set; } public string State { get; set; } }

    public class EcaItem
    {
        public string Day { get; set; }
        public string Name { get; set; }
        public string Teacher { get; set; }
        public List<EcaSession> Sessions { get; set; } = new();
    }

    public class LeaveItem
    {
        public string Type { get; set; }
        public int From { get; set; }
        public string FromTime { get; set; }
        public int To { get; set; }
        public string ToTime { get; set; }
        public int Applied { get; set; }
        public string Duration { get; set; }
        public string Reason { get; set; }
        public string State { get; set; }
    }

    public class ReportSubject
    {
        public string Subject { get; set; }
        public string Grade { get; set; }
        public string Level { get; set; }
        public string Score { get; set; }
        public string Average { get; set; }
        public string Comment { get; set; }
    }

    public class ReportItem { public int Id { get; set; } public string Title { get; set; } public int Date { get; set; } public List<ReportSubject> Subjects { get; set; } = new(); }

    public class CourseItem { public string Name { get; set; } public string Teacher { get; set; } }

    public class ThemeItem
    {
        public string id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string PrimaryAccent { get; set; }
        public string SecondaryAccent { get; set; }
    }

    public class BannerItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string Version { get; set; }
        public string Color { get; set; }
        public string Html { get; set; }
        public List<string> Houses { get; set; }
    }

    public class GiftItem { public string Sender { get; set; } public string Recipient { get; set; } public string Message { get; set; } public int Date { get; set; } }

    public class EventItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public string Link { get; set; }
        public int Priority { get; set; }
        public bool Active { get; set; }
        public int Created { get; set; }
    }

    /// The whole data file.
    public class SchoolData
    {
        public string Version { get; set; }
        public List<Student> Students { get; set; } = new();
        public Dictionary<string, string> Teachers { get; set; } = new();
        public Dictionary<string, Dictionary<string, Cell>> Timetable { get; set; } = new();
        public Dictionary<string, Registration> MorningRegistration { get; set; } = new();
        public List<HomeworkItem> Homework { get; set; } = new();
        public List<SubjectItem> Assessments { get; set; } = new();
        public List<ExamItem> Exams { get; set; } = new();
        public List<NoticeItem> Notices { get; set; } = new();
        public List<BulletinItem> Bulletins { get; set; } = new();
        public List<CalendarItem> Calendar { get; set; } = new();
        public List<AttendanceItem> Attendance { get; set; } = new();
        public List<ActivityItem> Activities { get; set; } = new();
        public List<EcaItem> Eca { get; set; } = new();
        public List<LeaveItem> Leave { get; set; } = new();
        public List<ReportItem> Reports { get; set; } = new();
        public List<CourseItem> Courses { get; set; } = new();
        public List<ThemeItem> Themes { get; set; } = new();
        public List<BannerItem> Banners { get; set; } = new();
        public List<GiftItem> ChristmasGifts { get; set; } = new();
        public List<EventItem> Events { get; set; } = new();

        public static SchoolData Load()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "data.json");
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
            return JsonSerializer.Deserialize<SchoolData>(File.ReadAllText(path), options);
        }

        public Student FindStudent(string id) => Students.FirstOrDefault(s => s.Id == id);
    }

    public class Gift { public int Id; public string Sender; public string Recipient; public string Message; public DateTime Date; }

    public class LeaveEmailRecord { public string Sid; public string Name; public string Sirname; public DateTime Day; public int Duration; public DateTime Received; }

    /// What the server remembers while it runs. Every member is used under lock(this).
    public class State
    {
        public readonly Dictionary<string, string> Salts = new();          // psid -> salt of the next login
        public readonly Dictionary<string, string> Tickets = new();        // ticket in a login reply -> psid
        public readonly Dictionary<string, string> Sessions = new();       // SESSIONID cookie -> psid
        public readonly Dictionary<string, string> Tokens = new();         // VelleVan-Token -> psid
        public readonly Dictionary<string, HashSet<int>> Finished = new(); // psid -> finished homework ids
        public readonly Dictionary<string, string> Themes = new();         // psid -> chosen theme id
        public readonly List<Gift> Gifts = new();
        public readonly List<LeaveEmailRecord> LeaveEmails = new();

        readonly string file; // the state file, or null to keep everything in memory only
        static readonly JsonSerializerOptions FileOptions = new() { IncludeFields = true, WriteIndented = true };

        /// The part of the state that is written to the state file.
        class Kept
        {
            public Dictionary<string, HashSet<int>> Finished { get; set; } = new();
            public Dictionary<string, string> Themes { get; set; } = new();
            public List<Gift> Gifts { get; set; } = new();
            public List<LeaveEmailRecord> LeaveEmails { get; set; } = new();
        }

        public State(SchoolData data, string file = null)
        {
            this.file = file;
            if (file != null && File.Exists(file))
            {
                var kept = JsonSerializer.Deserialize<Kept>(File.ReadAllText(file), FileOptions);
                foreach (var (sid, ids) in kept.Finished) Finished[sid] = ids;
                foreach (var (sid, theme) in kept.Themes) Themes[sid] = theme;
                Gifts.AddRange(kept.Gifts);
                LeaveEmails.AddRange(kept.LeaveEmails);
                return;
            }
            foreach (var g in data.ChristmasGifts)
                Gifts.Add(new Gift { Id = Gifts.Count + 1, Sender = g.Sender, Recipient = g.Recipient, Message = g.Message, Date = DateTime.Today.AddDays(g.Date) });
        }

        /// Writes the kept part to the state file, if there is one; called under lock(this) after each change.
        public void Save()
        {
            if (file == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            var kept = new Kept { Finished = Finished, Themes = Themes, Gifts = Gifts, LeaveEmails = LeaveEmails };
            File.WriteAllText(file, JsonSerializer.Serialize(kept, FileOptions));
        }

        public static string RandomHex(int chars) => Convert.ToHexString(RandomNumberGenerator.GetBytes(chars / 2)).ToLowerInvariant();

        public bool IsFinished(string sid, int homeworkId) =>
            Finished.TryGetValue(sid, out var set) && set.Contains(homeworkId);
    }
}
