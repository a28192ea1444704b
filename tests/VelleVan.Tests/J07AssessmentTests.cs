/*
 * Checks the Assessments tab. A subject page lists only its own tests, with score, average and two
 * charts. A cached subject with no tests does not break Home's latest-assessment widget on an
 * offline start. On a tablet the subject is shown beside the subject list.
 */
using Newtonsoft.Json.Linq;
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
            // A test from another subject must not appear on this page.
            Assert.DoesNotContain("Quadratics quiz", screen);
            // Score percentages, oldest first.
            Assert.Contains("LineChart: 95 85 73.3", screen);
            Assert.Contains("BarChart: 95 85 73.3", screen);
        }

        [Fact]
        public void SubjectWithoutTestsLeavesTheLatestAssessmentOnHome()
        {
            TestApp.SignedIn();
            // The portal listed a subject that has no tests yet, as the cache keeps it; then the
            // app starts without network, on its cache.
            var subjects = JArray.Parse(Filewrite.loadDataByKey("Assessment").GetAwaiter().GetResult());
            // Added with an empty tests array under the same cache key that the app reads at
            // start.
            subjects.Add(new JObject { ["subjectName"] = "Art", ["className"] = "10.E.ART1", ["tests"] = new JArray() });
            Filewrite.saveDataByKeyTask("Assessment", subjects.ToString()).GetAwaiter().GetResult();

            TestApp.ServersDown();
            var p = TestApp.Restart();
            // The latest-assessment widget still shows the Physics test despite the empty subject.
            Assert.Contains("Forces and motion", p.Run("wait"));
            Assert.Contains("(tap) Physics", p.Run("tab 4"));
            Assert.Empty(p.Errors);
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
