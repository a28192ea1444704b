/*
 * Checks the Homework tab, which the portal serves five items a page and which grows a page at a
 * time as the list's end shows. Each test waits two seconds after sign-in for the first load, then
 * opens the tab and waits twice so the further pages arrive. The tests check count and order, that
 * ticking an item removes it and the portal keeps it done after a refresh, and that items are
 * added on the UI thread. They also check that a refresh which cannot reach the portal keeps the
 * list.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace VelleVan.Tests
{
    public class J06HomeworkTests
    {
        /// <summary>
        /// Counts lines that contain the text, not every occurrence.
        /// </summary>
        static int Count(string screen, string text) => screen.Split('\n').Count(l => l.Contains(text));

        [Fact]
        public void ListsAllPagesByDueDateAndTickingFinishesOneOnThePortal()
        {
            var p = TestApp.SignedIn();
            p.Run("wait 2");

            // Five a page on the portal: each time the list's end shows, the next page is added.
            p.Run("tab 3");
            p.Run("wait");
            var screen = p.Run("wait");
            // Thirteen unticked boxes are the three pages: five, five and three.
            Assert.Equal(13, Count(screen, "CheckBox: [ ]"));
            // Items are listed by due date, soonest first.
            Assert.True(screen.IndexOf("Recite the poem") < screen.IndexOf("Exercise 4.2"));
            Assert.True(screen.IndexOf("Exercise 4.2") < screen.IndexOf("Practise the scale of D major"));
            Assert.DoesNotContain("-- popup --", screen);

            screen = p.Tap("CheckBox");
            Assert.Contains("-- popup --", screen);
            // The item that leaves is the first one listed.
            Assert.DoesNotContain("Recite the poem", screen);

            // The test waits four seconds, goes Home and pulls, so the tab is rebuilt from the
            // portal, where the item must now be finished.
            p.Run("wait 4");
            p.Run("tab 1");
            p.Run("pull");
            screen = p.Run("tab 3");
            Assert.DoesNotContain("Recite the poem", screen);
            Assert.Contains("Exercise 4.2", screen);
        }

        [Fact]
        public void FurtherPagesAreAddedOnTheUiThread()
        {
            var p = TestApp.SignedIn();
            p.Run("wait 2");
            // Reaches the third tab's root page to watch its view model's collection directly.
            var tab = (NavigationPage)((TabbedPage)Application.Current.MainPage).Children[2];
            var homeworks = ((HomeworkPageViewModel)tab.RootPage.BindingContext).homeworks;
            int added = 0, offUi = 0;
            // IsInvokeRequired is true when the handler runs off the UI thread.
            homeworks.CollectionChanged += (s, e) => { added++; if (Xamarin.Forms.Device.IsInvokeRequired) offUi++; };

            p.Run("tab 3");
            p.Run("wait");
            p.Run("wait");

            // Eight is the 13 items less the first page of five, which is already in place after
            // the two-second wait when the handler is attached.
            Assert.Equal(8, added);
            Assert.Equal(0, offUi);
        }

        [Fact]
        public void ARefreshThatCannotReachThePortalKeepsTheList()
        {
            var p = TestApp.SignedIn();
            p.Run("wait 2");
            // The servers drop after the first load, so only the refresh fails.
            TestApp.ServersDown();

            p.Run("pull");
            p.Run("wait");
            var screen = p.Run("tab 3");
            Assert.Contains("Recite the poem", screen);
            Assert.Contains("Exercise 4.2", screen);
        }
    }
}
