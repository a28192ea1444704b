// J14–J19: the Home tiles Attendance, Activity, Leave, Reports, Web CMS and the capability strip's
// CMS Leave letter, each opened from Home as a signed-in student.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace VelleVan.Tests
{
    /// <summary>
    /// Helpers for the record tiles. Open signs in fresh and opens a tile. Top and Descendants let
    /// a test reach the Xamarin.Forms elements behind the printed screen.
    /// </summary>
    static class RecordTiles
    {
        /// <summary>Signs Amy in and opens the Home tile of that name.</summary>
        public static (Device.Phone phone, string screen) Open(string tile)
        {
            var phone = TestApp.SignedIn();
            // The tile is tapped by its text, and the wait returns the screen once the page has
            // loaded.
            phone.Tap("(tap) " + tile);
            return (phone, phone.Run("wait"));
        }

        /// <summary>The page on top of the Home tab.</summary>
        public static Page Top() => ((NavigationPage)((TabbedPage)Application.Current.MainPage).CurrentPage).CurrentPage;

        /// <summary>
        /// Walks LogicalChildren recursively, each element before its own children, so every level
        /// is returned, not just direct children.
        /// </summary>
        public static IEnumerable<Element> Descendants(Element e) =>
            ((IElementController)e).LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));
    }

    public class J14AttendanceTests
    {
        [Fact]
        public void AttendanceListsEachMarkWithClassDateKindAndColour()
        {
            var (phone, screen) = RecordTiles.Open("Attendance");

            Assert.Contains("== Home > Attendance ==", screen);
            // A Maths mark prints its class, then a three-letter day with the date, then its kind,
            // each on its own line.
            Assert.Matches(@"- Maths\n\s+\w{3} \d{4}-\d\d-\d\d\n\s+Late", screen);
            Assert.Contains("Unapproved", screen);
            Assert.DoesNotContain("Chemistry", screen); // approved marks are left out
            // A Late mark is drawn on its red chip.
            var list = RecordTiles.Descendants(RecordTiles.Top()).OfType<CollectionView>().Single();
            // The item template is built by hand and bound to the Maths record, so the card's
            // bound colours can be checked without the list having drawn it.
            var card = (View)list.ItemTemplate.CreateContent();
            card.BindingContext = list.ItemsSource.Cast<Models.AttendanceRecord>().First(r => r.Class == "Maths");
            // The chip is a Frame, and one of the card's Frames must carry this red.
            Assert.Contains(RecordTiles.Descendants(card).OfType<Frame>(), f => f.BackgroundColor == Color.FromHex("#ff453a"));
            Assert.Empty(phone.Errors);
        }
    }

    public class J15ActivityTests
    {
        [Fact]
        public void ActivityListsTheRecords()
        {
            var (phone, screen) = RecordTiles.Open("Activity");

            Assert.Contains("== Home > Activity ==", screen);
            // The record prints one field per indented line. Its date is three days ago.
            Assert.Contains("- Volunteering\n    " + DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd") + "\n    Community service\n    Teacher: Ms Emma Lee\n    Recorded by: Ms Emma Lee\n    Park clean-up\n    1  2 hours", screen);
            Assert.Contains("- Team", screen);
            Assert.Empty(phone.Errors);
        }
    }

    public class J16LeaveTests
    {
        [Fact]
        public void LeaveListsDatesDurationAndState()
        {
            var (phone, screen) = RecordTiles.Open("Leave");

            // day is five days ago. The list shows the application date, the day before that, then
            // the start and end as month-day times, then the length.
            var day = DateTime.Today.AddDays(-5);
            Assert.Contains("== Home > Leave ==", screen);
            Assert.Contains("- Approved\n    " + day.AddDays(-1).ToString("yyyy-MM-dd") + "\n    " + day.ToString("M-d") + " 8:00  to  " + day.ToString("M-d") + " 17:00\n    1 day", screen);
            Assert.Contains("- Pending", screen);
            Assert.Empty(phone.Errors);
        }
    }

    public class J17CmsLeaveTests
    {
        [Fact]
        public void CapabilityStripOpensTheLetterWithTodaysTimesAndTheName()
        {
            var phone = TestApp.SignedIn();
            // The strip follows the flag the last refresh stored.
            phone.Run("pull");
            // The wait lets the refresh store the flag before the strip is tapped.
            phone.Run("wait");
            var screen = phone.Tap("(tap) CMS Leave");

            var today = DateTime.Today.ToString("yyyy-MM-dd");
            Assert.Contains("Response to your leave application", screen);
            // Today's month and day in that pattern.
            Assert.Contains(DateTime.Today.ToString("M月d日"), screen);
            // The letter covers the whole of today, from midnight to 23:59, and names the
            // signed-in student.
            Assert.Contains("Dear Amy Chen, your leave from " + today + " 00:00:00 to " + today + " 23:59:00", screen);
            Assert.Empty(phone.Errors);
        }
    }

    public class J18ReportsTests
    {
        [Fact]
        public void ReportOpensItsSubjectsGradesAndComments()
        {
            var (phone, screen) = RecordTiles.Open("Report");
            Assert.Contains("End of year report", screen);

            phone.Tap("(tap) Mid-term report");
            screen = phone.Run("wait");

            Assert.Contains("== Home > Reports > Mid-term report ==", screen);
            // Subject, class, a grade, two marks and the comment, each on its own indented line.
            Assert.Contains("- Maths\n    10A\n    7\n    85  72.5\n    Works carefully and asks good questions.", screen);
            Assert.Contains("- History", screen);
            Assert.Empty(phone.Errors);
        }
    }

    public class J19WebCmsTests
    {
        [Fact]
        public async Task WebCmsOpensThePortalUserPageSignedIn()
        {
            var (phone, screen) = RecordTiles.Open("Web CMS");

            // The site's base address comes from the VELLEVAN_SITE environment variable.
            var address = Environment.GetEnvironmentVariable("VELLEVAN_SITE") + "/user/s12345/";
            Assert.Contains("WebView: " + address, screen);
            // The portal answers its user page only to the session cookie the web view carries.
            var web = (WebView)RecordTiles.Descendants(RecordTiles.Top()).Single(e => e is WebView);
            // Reusing the web view's CookieContainer sends its session cookie. Redirects are off,
            // so a bounce to a sign-in page would show as a non-OK status instead of being
            // followed.
            using var client = new HttpClient(new HttpClientHandler { CookieContainer = web.Cookies, AllowAutoRedirect = false });
            var reply = await client.GetAsync(address);
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
            Assert.Contains("Welcome, Amy Chen", await reply.Content.ReadAsStringAsync());
        }
    }
}
