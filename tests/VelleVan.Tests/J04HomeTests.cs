/*
 * Checks the Home tab of a signed-in student: the greeting, profile line and widgets, the class
 * card whose tap opens the Timetable tab at the same subject and period, the Assessment and Course
 * tiles, and pull-to-refresh. Every tap that leaves Home is followed by "tab 1" or "back", so the
 * next check starts from Home again. The second test drops the servers and waits past a minute
 * before pulling, to show that a refresh which cannot reach them keeps the student signed in.
 */
using System;
using System.Linq;
using Xunit;

namespace VelleVan.Tests
{
    public class J04HomeTests
    {
        [Fact]
        public void HomeShowsProfileWidgetsAndClassCardsItsTapsOpenTheirScreensAndPullRefreshes()
        {
            var p = TestApp.SignedIn();
            var screen = p.Screen();

            // The greeting depends on the time of day, so any one of the six is accepted.
            Assert.Contains(new[] { "Sweet Dreams", "Staying up late", "Morning", "Good Afternoon", "Good Evening", "Good Night" }, g => screen.Contains(g));
            Assert.Contains("Amy Chen", screen);
            Assert.Contains("12345  10A  Fire", screen);
            // Homework, notice, exam, latest assessment, bulletin and event widgets.
            foreach (var text in new[] { "Recite the poem on page 48", "Sports day timetable", "Mathematics", "Forces and motion", "Debate club trials", "App update 2.0.0" })
            {
                Assert.Contains(text, screen);
            }

            // On weekends Home shows no class card at all.
            if (DateTime.Today.DayOfWeek == DayOfWeek.Saturday || DateTime.Today.DayOfWeek == DayOfWeek.Sunday)
            {
                Assert.DoesNotContain("Next Class", screen);
                Assert.DoesNotContain("Current Class", screen);
            }
            else
            {
                // The card's subject and period; the tap shows that day on the Timetable tab.
                var card = screen.Split('\n').SkipWhile(l => !l.Contains("(tap) Next Class")).Skip(1).Take(2).Select(l => l.Trim()).ToArray();
                // card is read before the tap moves away. Skip(1) drops the tile line, so card[0]
                // is the subject line and card[1] the period line under it.
                var timetable = p.Tap("(tap) Next Class");
                Assert.Contains("== Timetable ==", timetable);
                // The period must end a line, and the subject must appear as a tappable entry
                // followed by two spaces, which keeps a longer subject from matching.
                Assert.Contains(card[1] + "\n", timetable);
                Assert.Contains("(tap) " + card[0] + "  ", timetable);
                p.Run("tab 1");
            }

            // The latest assessment is Physics: its subject page, not the first subject's.
            Assert.Contains("== Assessments > Physics ==", p.Tap("(tap) Assessment  "));
            p.Run("tab 1");
            Assert.Contains("== Home > Course Info ==", p.Tap("(tap) Course"));
            p.Run("back");

            // Two seconds after sign-in the CMS Updated text is gone, so its return after the pull
            // shows that the pull refreshed.
            Assert.DoesNotContain("CMS Updated", p.Run("wait 2"));
            screen = p.Run("pull");
            Assert.Contains("CMS Updated", screen);
            // The pull must have finished by the time its screen is returned.
            Assert.DoesNotContain("(refreshing...)", screen);
            Assert.Empty(p.Errors);
        }

        [Fact]
        public void PullAfterTheNetworkDropsKeepsTheStudentSignedIn()
        {
            var p = TestApp.SignedIn();
            TestApp.ServersDown();
            // Past the minute in which a sign-in check is taken as still good.
            p.Run("wait 61");
            p.Run("pull");
            var screen = p.Run("wait");
            Assert.DoesNotContain("== Login ==", screen);
            Assert.Contains("Amy Chen", screen);
        }
    }
}
