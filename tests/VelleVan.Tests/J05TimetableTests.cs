/*
 * Checks the Timetable tab against a known week whose first lesson after registration differs each
 * weekday. Sessions keeps the numbered tappable lines except the day chip row, so index 0 is
 * registration and index 1 is the first lesson of the day shown. The phone test opens on today,
 * switches to the next weekday by its chip, and taps a lesson to get the teacher's full name. The
 * tablet test expects all five days at once.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace VelleVan.Tests
{
    public class J05TimetableTests
    {
        static readonly string[] Chips = { "Mon", "Tue", "Wed", "Thu", "Fri" };
        // The first lesson after morning registration in the stand-in's timetable, Monday to Friday.
        static readonly string[] FirstLesson = { "Maths", "English", "Physics", "Chinese", "Biology" };

        /// <summary>The sessions shown, in order (the day chips left out).</summary>
        static string[] Sessions(string screen) =>
            screen.Split('\n').Where(l => Regex.IsMatch(l, @"^\[\d+\] \(tap\) ") && !l.Contains("(tap) Mon")).ToArray();

        [Fact]
        public void OpensOnTodayShowsAnotherDayAndTheTeachersFullName()
        {
            var p = TestApp.SignedIn();
            var day = DateTime.Today.DayOfWeek;
            // Weekends open on Monday, index 0. DayOfWeek counts Sunday as 0, so Monday to Friday
            // map to 0 to 4.
            int today = day == DayOfWeek.Saturday || day == DayOfWeek.Sunday ? 0 : (int)day - 1;

            var shown = Sessions(p.Run("tab 2"));
            Assert.Contains("Morning Registration", shown[0]);
            Assert.Contains(FirstLesson[today], shown[1]);

            // Wraps Friday, 4, round to Monday, 0.
            int other = (today + 1) % 5;
            shown = Sessions(p.Tap("(tap) " + Chips[other]));
            Assert.Contains("Morning Registration", shown[0]);
            Assert.Contains(FirstLesson[other], shown[1]);

            // The full name appears only after the lesson is tapped.
            Assert.DoesNotContain("Mr John Smith", p.Screen());
            p.Tap("(tap) Maths");
            Assert.Contains("Mr John Smith", p.Run("wait"));
        }

        [Fact]
        public void TabletShowsTheWholeWeek()
        {
            var p = TestApp.SignedIn(tablet: true);

            var screen = p.Run("tab 2");

            foreach (var name in new[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday" })
            {
                Assert.Contains(name, screen);
            }
            // One registration row per weekday.
            Assert.Equal(5, Sessions(screen).Count(l => l.Contains("Morning Registration")));
            // Only Wednesday has a study period.
            Assert.Contains("(tap) Study", screen);
        }
    }
}
