// Jobs J3 and J20–J28: the account page (the Home banner's tap) and what it opens.
using System.Collections.Generic;
using System.Linq;
using ProgressRingControl.Forms.Plugin;
using VelleVan.Device;
using Xamarin.Forms;
using Xunit;

namespace VelleVan.Tests
{
    static class Account
    {
        /// <summary>Signs in and taps the Home banner.</summary>
        public static Phone Open(string user = TestApp.Student, string password = TestApp.Password)
        {
            var p = TestApp.SignedIn(user, password);
            // The wait lets Home finish loading before the bare "(tap)" is sent, and the assertion
            // below stops the test at once if the tap did not reach the account page.
            p.Run("wait");
            p.Tap("(tap)");
            Assert.Contains("== Home > Account ==", p.Screen());
            return p;
        }

        /// <summary>The accent colour that the pages' {DynamicResource PrimaryAccent} takes.</summary>
        public static Color Accent()
        {
            // Reads the live resource each time, so it shows a theme switch made after start-up; a
            // missing key throws KeyNotFoundException and a non-Color value throws
            // InvalidCastException.
            return (Color)Application.Current.Resources["PrimaryAccent"];
        }

        /// <summary>Every element under the app's pages, pushed and modal ones included.</summary>
        public static IEnumerable<Element> Elements()
        {
            // Modal pages are not children of MainPage, so the modal stack is walked as extra
            // roots.
            var roots = new List<Element> { Application.Current.MainPage };
            roots.AddRange(Application.Current.MainPage.Navigation.ModalStack);
            return roots.SelectMany(Tree);
        }

        static IEnumerable<Element> Tree(Element e)
        {
            // The walk is depth-first and yields each element before its children; pages pushed on
            // a NavigationPage are added from its NavigationStack, and Distinct drops a page that
            // is both a logical child and on the stack so its subtree is not yielded twice.
            var children = ((IElementController)e).LogicalChildren.AsEnumerable();
            if (e is NavigationPage nav)
            {
                children = children.Concat(nav.Navigation.NavigationStack).Distinct();
            }
            return new[] { e }.Concat(children.SelectMany(Tree));
        }

        /// <summary>
        /// Blocks on the asynchronous read so the stored text can be compared directly in
        /// Assert.Equal.
        /// </summary>
        public static string Stored(string key) => Filewrite.loadDataByKey(key, "(none)").GetAwaiter().GetResult();
    }

    public class J03LogoutTests
    {
        [Fact]
        public void LogOutShowsLoginNowAndAtTheNextStart()
        {
            var p = Account.Open();

            Assert.Contains("== Login ==", p.Tap("Log Out"));
            // Seeing Login again after a restart shows that logging out changed what the app keeps
            // between starts, not only the current screen.
            Assert.Contains("== Login ==", TestApp.Restart().Screen());
        }
    }

    public class J20AccountTests
    {
        [Fact]
        public void AccountShowsTheProfileAndVersion()
        {
            var screen = Account.Open().Screen();

            // The newlines make the assertion check that name, id and class appear on consecutive
            // lines in that order.
            Assert.Contains("Amy Chen\n12345\n10A  Fire", screen);
            Assert.Contains("Version 1.99.2", screen);
        }
    }

    public class J21ThemesTests
    {
        /// <summary>
        /// Single throws unless exactly one card is bound to a theme with that name, so a missing
        /// or duplicated card fails the test; a card counts as marked when its border has a
        /// thickness above zero.
        /// </summary>
        static bool Marked(string name) => Account.Elements().OfType<Xamarin.Forms.PancakeView.PancakeView>()
            .Single(v => v.BindingContext is Dev.Models.Theme t && t.Name == name).Border.Thickness > 0;

        [Fact]
        public void ChosenThemeChangesTheAccentAndIsKeptByTheBackend()
        {
            var p = Account.Open();
            p.Tap("Themes");
            Assert.Contains("Deep sea blues", p.Screen());
            Assert.True(Marked("House"));

            Assert.Contains("Theme Switched", p.Tap("Ocean"));
            // After tapping Ocean, only Ocean's card keeps a border, and the accent becomes that
            // theme's colour.
            Assert.True(Marked("Ocean"));
            Assert.False(Marked("House"));
            Assert.Equal(Color.FromHex("#0A84FF"), Account.Accent());

            // The next start asks the backend for the theme again.
            TestApp.Restart().Run("wait");
            Assert.Equal(Color.FromHex("#0A84FF"), Account.Accent());
        }
    }

    public class J22BannerTests
    {
        [Fact]
        public void ChosenBannerShowsOnHome()
        {
            var p = Account.Open();
            var screen = p.Tap("Banner");
            Assert.Contains("Mountains", screen);
            Assert.Contains("Snowfall", screen);

            // The second card that holds a web view (the first is Mountains).
            p.Tap("(tap) [", 1);
            // The first back returns to the account page and the second reaches Home, where the
            // chosen banner is shown.
            p.Run("back");
            screen = p.Run("back");
            Assert.Contains("== Home ==", screen);
            Assert.Contains("WebView (HTML): <html><body><h1>Snowfall</h1>", screen);
            // Its gifts are the gifts Amy has received (two in the data file).
            var html = Account.Elements().OfType<WebView>().Select(w => w.Source).OfType<HtmlWebViewSource>().Single(h => h.Html.Contains("<h1>Snowfall</h1>")).Html;
            Assert.Contains("spawnGifts(2);", html);
        }
    }

    public class J23ChristmasGiftsTests
    {
        [Fact]
        public void GiftsReceivedThenTwoSentAndNoThird()
        {
            var p = Account.Open();
            Assert.Contains("Merry Christmas, Amy!", p.Tap("Christmas Gifts"));

            p.Tap("Send");
            // Fields are addressed by the number that TestApp.Number finds on the current screen
            // beside the given label, so the screen is read again before each typing step.
            p.Run("type " + TestApp.Number(p.Screen(), "Entry (Recipient") + " 23456");
            p.Run("type " + TestApp.Number(p.Screen(), "Editor") + " Happy holidays");
            Assert.Contains("Gift Send!", p.Tap("(tap) Send"));
            // Both taps send a gift, and after the second one the button reads Maximum 2 Per Day,
            // so a third send is not offered.
            var screen = p.Tap("(tap) Send");
            Assert.Contains("Gift Send!", screen);
            Assert.Contains("(tap) Maximum 2 Per Day", screen);
        }
    }

    public class J24SettingsTests
    {
        [Fact]
        public void SwitchesAreKeptAndTheScoreRingFollowsThem()
        {
            var p = Account.Open();
            p.Tap("Settings");
            Assert.Contains("== Home > Account > Settings > Info ==", p.Tap("My Info"));
            p.Run("back");
            Assert.Contains("Synchronize", p.Tap("(tap) Sync"));
            p.Run("back");
            // Tapping the first Switch turns Score Ring off; the restart below then shows that the
            // setting was kept and that Surprises still holds its own value.
            Assert.Contains("Score Ring  [1] Switch: off", p.Tap("Switch"));

            p = TestApp.Restart();
            p.Run("wait");
            p.Tap("(tap)");
            Assert.Contains("Score Ring  [1] Switch: off\nSurprises  [2] Switch: on", p.Tap("Settings"));
            p.Run("tab 4");
            Assert.Contains("Quadratics quiz", p.Tap("Maths"));
            var rings = Account.Elements().OfType<ProgressRing>().ToList();
            // NotEmpty stops Assert.All from passing on an empty list: rings must exist on the
            // Maths page, and every one must be hidden because Score Ring is off.
            Assert.NotEmpty(rings);
            Assert.All(rings, ring => Assert.False(ring.IsVisible));
        }
    }

    public class J25MyInfoTests
    {
        [Fact]
        public void MyInfoShowsThePortalProfile()
        {
            var p = Account.Open();
            p.Tap("Settings");
            var screen = p.Tap("My Info");

            Assert.Contains("amy.chen@students.school-cms.example", screen);
            Assert.Contains("12 River Road, Apt 3B", screen);
            Assert.Contains("No known allergies", screen);
        }
    }

    public class J26MoreTests
    {
        [Fact]
        public void PrivacyAndTermsOpenAndDiagnosticsOnlyWithCapabilities()
        {
            var p = Account.Open();
            Assert.Contains("Diagnostics", p.Tap("More"));
            Assert.Contains("WebView: https://portal.example/privacy", p.Tap("Privacy Policy"));
            p.Run("back");
            Assert.Contains("WebView: https://portal.example/terms", p.Tap("Terms and Conditions"));

            // The second account sees the same More page without the Diagnostics entry, which the
            // test name ties to the account's capabilities.
            p = Account.Open("s23456", "banana456");
            var screen = p.Tap("More");
            Assert.Contains("Terms and Conditions", screen);
            Assert.DoesNotContain("Diagnostics", screen);
        }
    }

    public class J27DiagnosticsTests
    {
        static Phone Diagnostics()
        {
            var p = Account.Open();
            p.Tap("More");
            p.Tap("Diagnostics");
            return p;
        }

        /// <summary>
        /// Types the code into the Diagnostic ID entry, submits it and returns the screen that
        /// follows.
        /// </summary>
        static string Code(Phone p, string code)
        {
            p.Run("type " + TestApp.Number(p.Screen(), "Entry (Diagnostic ID)") + " " + code);
            return p.Tap("Submit");
        }

        [Fact]
        public void WaterColoursAndTheExampleData()
        {
            var p = Diagnostics();
            Code(p, "thhWater");
            // Water's accent differs from Ocean's #0A84FF, so this check cannot pass because of a
            // theme left over from another test.
            Assert.Equal(Color.FromHex("#0A87FF"), Account.Accent());

            Code(p, "exa");
            // The example data shows up on two tabs, as Astronomy on tab 4 and Frank Herbert on
            // tab 3.
            Assert.Contains("Astronomy", p.Run("tab 4"));
            Assert.Contains("Frank Herbert", p.Run("tab 3"));
        }

        [Fact]
        public void CodesPickByTheirFirstThreeLetters()
        {
            var p = Diagnostics();
            // The first three letters choose the action regardless of case ("WCg" works like
            // "wcg"), and the rest is stored: "WCg10b" keeps "10B" in upper case, while
            // "wcsS23456" and "wcdMon" keep "s23456" and "mon" in lower case.
            Assert.Contains("M_Grade Injected", Code(p, "WCg10b"));
            Assert.Contains("M_Sid Injected", Code(p, "wcsS23456"));
            Assert.Contains("M_Day Injected", Code(p, "wcdMon"));
            Assert.Equal(new[] { "10B", "s23456", "mon" }, new[] { "WebCmsModifyGrade", "WebCmsModifySid", "WebCmsModifyDay" }.Select(Account.Stored));

            Code(p, "wcr");
            // The reset code leaves the text "null" under each of the three keys rather than
            // removing them.
            Assert.Equal(new[] { "null", "null", "null" }, new[] { "WebCmsModifyGrade", "WebCmsModifySid", "WebCmsModifyDay" }.Select(Account.Stored));

            // Under three characters: not padded, nothing run.
            Assert.Contains("Entry (Diagnostic ID): \"ex\"", Code(p, "ex"));
            // An empty Errors list shows that no error was recorded anywhere in the test,
            // including after the short code.
            Assert.Empty(p.Errors);
        }
    }

    public class J28LeaveEmailTests
    {
        [Fact]
        public void LeaveEmailShowsTheBackendsAnswer()
        {
            var p = Account.Open();
            p.Tap("More");
            p.Tap("Diagnostics");
            p.Run("type " + TestApp.Number(p.Screen(), "Entry (Diagnostic ID)") + " lve");
            var screen = p.Tap("Submit");
            // The three letters "lve" open the EmailSend page instead of reporting an injection.
            Assert.Contains("== EmailSend ==", screen);

            // Picking 2 on the DatePicker gives today plus two days, the date the assertion
            // formats as yyyy-MM-dd, and picking 1 on the untitled Picker gives the morning slot.
            p.Run("pick " + TestApp.Number(screen, "DatePicker") + " 2");
            p.Run("pick " + TestApp.Number(screen, "Picker ()") + " 1");
            var day = System.DateTime.Today.AddDays(2).ToString("yyyy-MM-dd");
            Assert.Contains("Leave e-mail sent for " + day + " (morning)", p.Tap("(tap) Send"));
        }
    }
}
