using Xunit;

namespace VelleVan.Tests
{
    public class J07AssessmentTests
    {
        [Fact]
        public void SubjectOpensItsOwnTestsAndCharts()
        {
            var p = TestApp.SignedIn();
            p.Run("tab 4");

            var screen = p.Tap("(tap) Physics");

            Assert.Contains("== Assessments > Physics ==", screen);
            Assert.Contains("Forces and motion", screen);
            Assert.Contains("44 / 60", screen);
            Assert.Contains("Average: 46.3", screen);
            Assert.DoesNotContain("Quadratics quiz", screen);
            // Score percentages, oldest first.
            Assert.Contains("LineChart: 95 85 73.3", screen);
            Assert.Contains("BarChart: 95 85 73.3", screen);
        }

        [Fact]
        public void TabletShowsTheSubjectBesideTheList()
        {
            var p = TestApp.SignedIn(tablet: true);
            p.Run("tab 4");

            var screen = p.Tap("(tap) Chemistry");

            Assert.Contains("-- Assessments --", screen);
            Assert.Contains("(tap) History", screen);
            Assert.Contains("-- Chemistry --", screen);
            Assert.Contains("Periodic table quiz", screen);
        }
    }
}
