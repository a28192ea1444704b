/*
 * Drives the Login page as a user would: SignIn types the ID and password into the entries found
 * on the current screen, optionally ticks the remember box, and taps Login. The sign-in tests
 * check that a student reaches Home, and that empty, parent and wrong credentials are each refused
 * with a dialog that must be closed with OK before the next try. They also check that signing in
 * again without remember clears the stored login. The start tests restart the app to see whether a
 * remembered login, with or without network, skips the Login page.
 */
using VelleVan.Device;
using Xunit;

namespace VelleVan.Tests
{
    public class J01SignInTests
    {
        /// <summary>Fills the Login page and taps Login; returns the screen once the app is quiet.</summary>
        internal static string SignIn(Phone p, string user, string password, bool remember = true)
        {
            // Each entry's number is looked up on the screen as it is now, rather than fixed,
            // before typing into it.
            p.Run("type " + TestApp.Number(p.Screen(), "Entry (Student ID)") + " " + user);
            p.Run("type " + TestApp.Number(p.Screen(), "Entry (Password)") + " " + password);
            if (remember)
            {
                // Tapping toggles the box, so this ticks it only when it starts unticked, as on a
                // fresh Login page.
                p.Tap("CheckBox");
            }
            return p.Tap("Button \"Login\"");
        }

        [Fact]
        public void StudentSignsInAndHomeShowsTheirName()
        {
            var screen = SignIn(TestApp.Start(), TestApp.Student, TestApp.Password);

            Assert.DoesNotContain("== Login ==", screen);
            Assert.Contains("Amy Chen", screen);
            Assert.Contains("CMS Updated", screen);
        }

        [Fact]
        public void EmptyNameParentIdAndWrongPasswordAreRefused()
        {
            var p = TestApp.Start();
            // Each refusal leaves a dialog over the page, and OK must be tapped before the entries
            // can be used again.
            Assert.Contains("No Username (410)", p.Tap("Button \"Login\""));
            p.Tap("Button \"OK\"");

            // A parent-style ID is refused with code 411 even with a password.
            Assert.Contains("暂不支持家长账号登陆 (411)", SignIn(p, "p12345", "apple123", false));
            p.Tap("Button \"OK\"");

            var screen = SignIn(p, "s12345", "wrong", false);
            Assert.Contains("Login Failed", screen);
            // Closing the last dialog returns to the Login page, and no Home data has loaded.
            screen = p.Tap("Button \"OK\"");
            Assert.Contains("== Login ==", screen);
            Assert.Contains("Entry (Student ID)", screen);
            Assert.DoesNotContain("CMS Updated", screen);
        }

        [Fact]
        public void SigningInAgainWithoutRememberForgetsTheStoredLogin()
        {
            var p = Account.Open();
            var screen = p.Tap("Log Out");
            Assert.Contains("Entry (Student ID): \"s12345\"", screen);

            // Toggles the remember box before signing in again. After the restart the entries and
            // the box are empty, so the stored login was dropped.
            p.Tap("CheckBox");
            p.Tap("Button \"Login\"");
            p.Run("wait");

            screen = TestApp.Restart().Screen();
            Assert.Contains("Entry (Student ID): \"\"", screen);
            Assert.Contains("Entry (Password): \"\"", screen);
            Assert.Contains("CheckBox: [ ]", screen);
        }
    }

    public class J02StartSignedInTests
    {
        [Fact]
        public void RememberedStudentStartsSignedInOthersSeeLogin()
        {
            // Called only to leave a remembered login behind. The phone it returns is replaced by
            // the restarted one.
            TestApp.SignedIn();
            var p = TestApp.Restart();
            var screen = p.Screen();
            Assert.DoesNotContain("== Login ==", screen);
            Assert.Contains("Amy Chen", screen);
            Assert.Contains("CMS Updated", screen);
            // Tabs 2 and 3 already show timetable and homework data straight after the restart.
            Assert.Contains("Morning Registration", p.Run("tab 2"));
            Assert.Contains("Maths-10A", p.Run("tab 3"));

            // A sign-in without remember followed by a restart lands back on Login.
            J01SignInTests.SignIn(TestApp.Start(), "s12345", "apple123", false);
            Assert.Contains("== Login ==", TestApp.Restart().Screen());
        }

        [Fact]
        public void StartWithoutNetworkKeepsTheStudentSignedInWithCachedData()
        {
            TestApp.SignedIn();
            // The servers go down before the restart, so the startup refresh cannot reach the
            // portal and the name comes from cached data.
            TestApp.ServersDown();
            var screen = TestApp.Restart().Run("wait");
            Assert.DoesNotContain("== Login ==", screen);
            Assert.Contains("Amy Chen", screen);
        }
    }
}
