using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace VelleVan.Tests
{
    public class J29SyncTests
    {
        /// <summary>
        /// The token the Trello redirect hands back; the Trello data file is named after it.
        /// </summary>
        const string TrelloToken = "a1b2c3d4e5f60718293a4b5c6d7e8f90a1b2c3d4e5f60718293a4b5c6d7e8f90";

        /// <summary>Home banner → Account → Settings → Sync: card 1 is Trello, card 2 Todoist.</summary>
        static void OpenSync(Device.Phone p)
        {
            p.Run("tap 1");
            p.Tap("Settings");
            p.Tap("Sync");
        }

        /// <summary>
        /// Parses a file under DataFolder and lets pick select the array to return.
        /// </summary>
        static JsonElement[] Read(string file, Func<JsonElement, JsonElement[]> pick) =>
            pick(JsonDocument.Parse(File.ReadAllText(Path.Combine(TestApp.DataFolder, file))).RootElement);

        static JsonElement[] TodoistItems() => Read("todoist-amy@mail.example.json", r => r.GetProperty("Items").EnumerateArray().ToArray());

        /// <summary>
        /// The cards of the first list on the first board, where index 0 in each picker is the
        /// choice.
        /// </summary>
        static JsonElement[] TrelloCards() => Read("trello-" + TrelloToken + ".json",
            r => r.GetProperty("boards")[0].GetProperty("lists")[0].GetProperty("cards").EnumerateArray().ToArray());

        /// <summary>Signs in, connects Todoist (after a wrong password) and Trello; ends on the Trello page.</summary>
        static Device.Phone Connected()
        {
            var p = TestApp.SignedIn();
            OpenSync(p);
            p.Tap("(Frame)", 1);
            p.Run("type " + TestApp.Number(p.Screen(), "Entry (Email)") + " amy@mail.example");
            p.Run("type " + TestApp.Number(p.Screen(), "Entry (Password)") + " wrong");
            p.Tap("Connect");
            Assert.Contains("Login with your Todoist account", p.Run("wait"));
            p.Run("type " + TestApp.Number(p.Screen(), "Entry (Password)") + " todo-1234");
            p.Tap("Connect");
            Assert.Contains("connectd to Todoist", p.Run("wait"));

            p.Run("back");
            p.Tap("(Frame)", 0);
            p.Tap("Authorize");
            // The go command sends the numbered web view to the redirect address with the token in
            // its fragment.
            p.Run("go " + TestApp.Number(p.Screen(), "WebView") + " https://go.example/e#token=" + TrelloToken);
            p.Run("wait");
            return p;
        }

        /// <summary>Picks the board and list on the Trello page, sets them, and syncs from Home with a pull.</summary>
        static void SetListAndSync(Device.Phone p, string lists)
        {
            p.Run("pick " + TestApp.Number(p.Screen(), "School | 1 Personal") + " 0");
            // The list picker's number is looked up on the screen after the wait that follows
            // choosing the board.
            p.Run("pick " + TestApp.Number(p.Run("wait"), lists) + " 0");
            Assert.Contains("Success", p.Tap("Set Sync Location"));
            p.Tap("Ok");
            // Four backs pop the Trello, Sync, Settings and Account pages, leaving Home for the
            // pull.
            for (int i = 0; i < 4; i++) p.Run("back");
            p.Run("pull");
            p.Run("wait");
        }

        [Fact]
        public void HomeworkGoesOnceToTodoistAndTrelloAndBothStayConnected()
        {
            var p = Connected();
            SetListAndSync(p, "To Do | 1 Doing");

            var items = TodoistItems();
            var cards = TrelloCards();
            Assert.Equal(5, items.Length);
            Assert.Equal(5, cards.Length);
            var maths = items.Single(i => i.GetProperty("Content").GetString() == "Maths-10A - Exercise 4.2, questions 1-12");
            Assert.Equal(DateTime.Today.AddDays(2), maths.GetProperty("DueDate").GetProperty("Date").GetDateTime());
            var card = cards.Single(c => c.GetProperty("desc").GetString() == "Exercise 4.2, questions 1-12");
            Assert.Equal("Maths-10A", card.GetProperty("name").GetString());
            Assert.Equal(DateTime.Today.AddDays(3), card.GetProperty("due").GetDateTime());

            // After a restart (its own refresh) and another pull: still connected, no duplicates.
            p = TestApp.Restart();
            p.Run("wait");
            p.Run("pull");
            p.Run("wait");
            // Unchanged counts after the restart's refresh and another pull mean nothing was sent
            // twice.
            Assert.Equal(5, TodoistItems().Length);
            Assert.Equal(5, TrelloCards().Length);
            OpenSync(p);
            p.Tap("(Frame)", 1);
            Assert.Contains("connectd to Todoist", p.Run("wait"));
            p.Run("back");
            p.Tap("(Frame)", 0);
            // The Trello page still shows the saved board.
            Assert.Contains("School | 1 Personal", p.Run("wait"));
            Assert.Empty(p.Errors);
        }

        [Fact]
        public void SetBeforePickingDoesNothingAndAListDeletedOnTrelloLeavesLaterSyncsRunning()
        {
            var p = Connected();
            // Set with nothing picked reports neither failure nor anything else.
            Assert.DoesNotContain("failed", p.Tap("Set Sync Location"));
            p.Run("pick " + TestApp.Number(p.Screen(), "School | 1 Personal") + " 0");
            var screen = p.Tap("Set Sync Location");
            Assert.DoesNotContain("failed", screen);
            // A board alone is not enough: no message either way.
            Assert.DoesNotContain("Success", screen);
            p.Run("pick " + TestApp.Number(p.Screen(), "To Do | 1 Doing") + " 0");
            p.Tap("Set Sync Location");
            p.Tap("Ok");

            // The student deletes the chosen list on Trello before the first sync.
            string file = Path.Combine(TestApp.DataFolder, "trello-" + TrelloToken + ".json");
            var member = JsonNode.Parse(File.ReadAllText(file));
            // Removes lists[0], the list that index 0 picked and was just saved.
            member["boards"][0]["lists"].AsArray().RemoveAt(0);
            File.WriteAllText(file, member.ToJsonString());
            for (int i = 0; i < 4; i++) p.Run("back");
            p.Run("pull");
            p.Run("wait");
            Assert.Equal(5, TodoistItems().Length);
            Assert.Empty(p.Errors);

            // Another list is chosen: the next sync puts the homework there.
            OpenSync(p);
            p.Tap("(Frame)", 0);
            p.Run("wait");
            // With the first list deleted, index 0 in the list picker is now Doing, so the
            // homework goes there.
            SetListAndSync(p, "Doing | 1 Done");
            Assert.Equal(5, TrelloCards().Length);
            Assert.Empty(p.Errors);
        }
    }
}
