/*
 * A fresh start shows the Login page over the tab bar with its four tabs.
 */
using Xunit;

namespace VelleVan.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewInstallShowsLoginOverTheFourTabs()
        {
            var screen = TestApp.Start().Screen();

            Assert.Contains("Home | ", screen);
            Assert.Contains("Timetable", screen);
            Assert.Contains("Homework", screen);
            Assert.Contains("Assessments", screen);
            Assert.Contains("== Login ==", screen);
        }
    }
}
