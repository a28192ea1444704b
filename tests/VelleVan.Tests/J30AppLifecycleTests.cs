/*
 * Checks behaviour tied to the app's life cycle: the update prompt after sign-in and its Later and
 * Yes answers, a review prompt counted across resumes, and a refresh on resume that is skipped
 * when the last one is under thirty seconds old. A browser being opened appears on the screen as a
 * "Browser opened:" line, which these tests look for.
 */
using Xunit;

namespace VelleVan.Tests
{
    public class J30UpdateCheckTests
    {
        /// <summary>
        /// The screen line that shows the store page was opened.
        /// </summary>
        const string Store = "Browser opened: https://campus-app.example";

        [Fact]
        public void NewerBackendVersionOffersTheStoreOncePerHour()
        {
            var p = TestApp.Start();
            Assert.Contains("New Version Available", J01SignInTests.SignIn(p, TestApp.Student, TestApp.Password));
            // Later closes the prompt without opening the store.
            Assert.DoesNotContain(Store, p.Tap("Button \"Later\""));

            // A fresh start offers the update again, and Yes opens the store page.
            p = TestApp.Start();
            Assert.Contains("New Version Available", J01SignInTests.SignIn(p, TestApp.Student, TestApp.Password));
            Assert.Contains(Store, p.Tap("Button \"Yes\""));
            p.Run("wait 2");
            var screen = p.Run("pull");
            Assert.Contains("CMS Updated", screen);
            // The pull refreshes Home without showing the update prompt again.
            Assert.DoesNotContain("New Version Available", screen);
        }
    }

    public class J31ReviewPromptTests
    {
        [Fact]
        public void EverySeventhResumeAsksForAReviewAfterFiveSeconds()
        {
            var p = TestApp.SignedIn();
            // Six resumes are counted without any prompt.
            for (int i = 0; i < 6; i++)
            {
                p.Run("resume");
            }
            Assert.DoesNotContain("Browser opened", p.Run("wait 6"));
            // The seventh resume starts the delay, so the browser line shows only after the
            // six-second wait.
            Assert.DoesNotContain("Browser opened", p.Run("resume"));
            Assert.Contains("Browser opened: https://campus-app.example", p.Run("wait 6"));
        }
    }

    public class J32ResumeRefreshTests
    {
        [Fact]
        public void ResumeRefreshesOnlyAfterThirtySeconds()
        {
            var p = TestApp.SignedIn();
            p.Run("wait 2");
            // Two seconds after sign-in, a resume does not refresh. After 31 more seconds it does.
            Assert.DoesNotContain("CMS Updated", p.Run("resume"));
            p.Run("wait 31");
            Assert.Contains("CMS Updated", p.Run("resume"));
        }
    }
}
