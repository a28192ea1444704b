// J8–J13: the Home tiles Course, Exams, Notice, Bulletin, Calendar and ECA, each opened from its tile.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using VelleVan.Device;
using Xunit;

namespace VelleVan.Tests
{
    /// <summary>
    /// Shared helpers for the Home tile tests. Open finds a tile on the screen text and taps it.
    /// Ymd prints a date the way a tile's list does.
    /// </summary>
    static class HomeTiles
    {
        /// <summary>Taps the Home tile called name (the tiles share one line, after "Web CMS").</summary>
        public static string Open(Phone p, string name)
        {
            // First throws if no line holds the Web CMS tile, so a screen without the tile row
            // fails here rather than at the match.
            string line = p.Screen().Split('\n').First(l => l.Contains("(tap) Web CMS"));
            // Group 1 captures the tile's number in brackets. The two trailing spaces or end of
            // line stop a name from matching a longer one that starts with it, so "Exam" would not
            // hit "Exams". Example: in "[7] (tap) Course  [8] (tap) Exams", asking for Exams
            // captures 8.
            var tile = Regex.Match(line, @"\[(\d+)\] \(tap\) " + Regex.Escape(name) + @"(  |$)");
            Assert.True(tile.Success, "no tile " + name + " in: " + line);
            // The tile is tapped by number through Run, and the following wait lets the opened
            // page load before its text is returned.
            p.Run("tap " + tile.Groups[1].Value);
            return p.Run("wait");
        }

        /// <summary>
        /// Invariant culture keeps digits and separators fixed whatever culture the test machine
        /// uses. Callers pass other patterns where a list prints slashes or drops leading zeros.
        /// </summary>
        public static string Ymd(DateTime day, string format = "yyyy-MM-dd") => day.ToString(format, CultureInfo.InvariantCulture);
    }

    public class J08CourseInfoTests
    {
        [Fact]
        public void CourseTileListsCoursesWithTheirTeachers()
        {
            var screen = HomeTiles.Open(TestApp.SignedIn(), "Course");

            Assert.Contains("== Home > Course Info ==", screen);
            Assert.Matches(@"Maths-10A\s+Mr John Smith", screen);
            Assert.Matches(@"PE-10A\s+Mr David Jones", screen);
        }
    }

    public class J09ExamTimetableTests
    {
        [Fact]
        public void ExamsTileListsExamsAndTheCalendarButtonIsNotSupported()
        {
            var p = TestApp.SignedIn();
            var screen = HomeTiles.Open(p, "Exams");
            // The Mathematics exam is ten school days ahead.
            var day = DateTime.Today;
            // left counts down only on weekdays, so weekends are stepped over. Example: from a
            // Friday, both weekends are skipped and the tenth school day is the Friday fourteen
            // days later.
            for (int left = 10; left > 0;)
            {
                day = day.AddDays(1);
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday) left--;
            }

            // yyyy-M-d drops leading zeros, so month 3 day 9 prints as 3-9, not 03-09.
            Assert.Matches(@"Mathematics\s+" + HomeTiles.Ymd(day, "yyyy-M-d") + @"\s+A12\s+Hall\s+08:30-10:30 .* MA10", screen);
            Assert.Matches(@"History\s+\S+\s+15\s+R204\s+10:30-12:00 .* HI10", screen);
            // Tapping the schedule image must answer with the unsupported message rather than open
            // a calendar.
            Assert.Contains("Not Supported on Android", p.Tap("schedule@2x.png"));
        }
    }

    public class J10NoticeTests
    {
        [Fact]
        public void NoticeTileListsNoticesAndATapOpensItsText()
        {
            var p = TestApp.SignedIn();
            var screen = HomeTiles.Open(p, "Notice");
            // The notice list dates use slashes, and this notice is dated yesterday.
            Assert.Matches(@"Sports day timetable\s+" + HomeTiles.Ymd(DateTime.Today.AddDays(-1), "yyyy/MM/dd"), screen);
            Assert.Contains("New lunch menu", screen);

            p.Tap("Library opening hours");
            screen = p.Run("wait");

            Assert.Contains("== Home > Notice > Notice ==", screen);
            Assert.Contains("the library stays open until 20:00", screen);
        }

        [Fact]
        public void NoticeWhoseTextCannotBeFetchedStaysOpenWithoutCrashing()
        {
            var p = TestApp.SignedIn();
            HomeTiles.Open(p, "Notice");
            // The phone loses the portal after the list came in.
            MainProgram.isOffline = true;
            // isOffline is a static field. Without the finally, a failed assertion would leave it
            // set, and later tests in the same process would run offline.
            try
            {
                p.Tap("Sports day timetable");
                var screen = p.Run("wait");

                // The failed fetch must not surface as a recorded error. The page stays on a
                // Notice screen, just without the notice's body text.
                Assert.Empty(p.Errors);
                Assert.Contains("== Home > Notice >", screen);
                Assert.DoesNotContain("Sports day is on Friday", screen);
            }
            finally
            {
                MainProgram.isOffline = false;
            }
        }
    }

    public class J11BulletinTests
    {
        [Fact]
        public void BulletinTileListsBulletinsAndATapOpensItsText()
        {
            var p = TestApp.SignedIn();
            var screen = HomeTiles.Open(p, "Bulletin");
            Assert.Matches(@"Debate club trials\s+Clubs\s+" + HomeTiles.Ymd(DateTime.Today) + @" 08:00\s+Ms Lucy Brown", screen);
            Assert.Contains("Choir concert rehearsal", screen);

            p.Tap("Basketball team results");
            screen = p.Run("wait");

            Assert.Contains("== Home > Bulletin > Bulletin ==", screen);
            Assert.Contains("Our team won 54 to 48", screen);
        }
    }

    public class J12CalendarTests
    {
        [Fact]
        public void CalendarShowsTodaysEventsThenThoseOfTheChosenDay()
        {
            var p = TestApp.SignedIn();
            var screen = HomeTiles.Open(p, "Calendar");
            Assert.Matches(@"Event\s+Debate club trials", screen);
            Assert.Matches(@"Academic\s+Maths clinic", screen);

            var tomorrow = DateTime.Today.AddDays(1);
            // When tomorrow falls in the next month, the calendar must first move forward a month.
            // Otherwise the day button would pick that day number in the current month. Example:
            // on the 31st, tomorrow is day 1, which needs the → tap first.
            if (tomorrow.Month != DateTime.Today.Month)
            {
                p.Tap("→");
            }
            // The day button's label is the day number alone.
            p.Tap("Button \"" + tomorrow.Day + "\"");
            screen = p.Run("wait");

            Assert.Matches(@"Event\s+Choir concert rehearsal", screen);
            // The chosen day's events replace today's rather than being added to them.
            Assert.DoesNotContain("Maths clinic", screen);
        }
    }

    public class J13EcaTests
    {
        [Fact]
        public void EcaTileListsActivitiesAndATapOpensTheSessions()
        {
            var p = TestApp.SignedIn();
            var screen = HomeTiles.Open(p, "ECA");
            Assert.Matches(@"Robotics Club\s+Tuesday\s+Mr Peter Clark", screen);
            Assert.Matches(@"Basketball\s+Friday\s+Mr David Jones", screen);

            p.Tap("Robotics Club");
            screen = p.Run("wait");
            // Sessions fall on Tuesdays: two weeks ago it was missed, next week's is not recorded yet.
            DateTime Tuesday(int offset) => DateTime.Today.AddDays(offset - ((int)DateTime.Today.AddDays(offset).DayOfWeek + 6) % 7 + 1);

            Assert.Contains("== Home > ECA > Attendance ==", screen);
            // Tuesday(offset) gives the Tuesday of the Monday-start week that holds the day offset
            // days away, since (dayOfWeek + 6) % 7 is the days since Monday. Example: on a
            // Thursday with offset -14, that day is a Thursday, (4 + 6) % 7 = 3, and -14 - 3 + 1 =
            // -16, so sixteen days back.
            Assert.Matches(@"Absent\s+" + HomeTiles.Ymd(Tuesday(-14)), screen);
            Assert.Matches(@"Unrecorded\s+" + HomeTiles.Ymd(Tuesday(7)), screen);
            // The count is of text matches, so it sees every "- Present" line anywhere on the
            // screen.
            Assert.Equal(3, Regex.Matches(screen, @"- Present").Count);
        }
    }
}
