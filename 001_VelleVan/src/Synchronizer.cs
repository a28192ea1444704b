using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Essentials;
using Todoist.Net;
using Todoist.Net.Models;
using Xamarin.Forms;
using Manatee.Trello;
using System.Net.Http.Headers;
using VelleVan.Models;


namespace VelleVan
{
    public static class Synchronizer
    {
        private static ITodoistClient todoistClient;
        public static SyncEventInterface eventkit { get; private set; }
        /// <summary>
        /// Set while a Sync runs, so a call arriving during its awaits returns at once instead of
        /// sending the same homework twice.
        /// </summary>
        private static bool isSyncing = false;

        public static async void Init()
        {
            // Subscribed before the first await, so the handler is in place by the time Init first
            // yields to its caller.
            MainProgram.HomeworkRefresh += Sync;

            // Initialise todoist
            var tokenlessClient = new TodoistTokenlessClient();
            if (await TodoistConnected()) // If the user wants to connect to toodoist...
            {
                try
                {
                    // The password comes through LoadTodoistPassword, which may move an older
                    // Filewrite copy into SecureStorage first.
                    todoistClient = await tokenlessClient.LoginAsync(await Filewrite.loadDataByKey("Todoist_Email", "")
                                                                   , await LoadTodoistPassword()); // Log in
                    Filewrite.saveDataByKey("Todoist", "Connected");
                }
                catch (Exception e)
                {
                    todoistClient = null; //If the login failed, reset the variable.
                    // Offline or timed out, the stored login is kept for the next start.
                    if (!(e is TaskCanceledException) && Connectivity.NetworkAccess == NetworkAccess.Internet) Filewrite.saveDataByKey("Todoist", "No");
                }
                
            }

            // Initialse Trello
            if (await TrelloConnected())
            {
                try
                {
                    // AppKey and UserToken are process-wide defaults that every later
                    // TrelloFactory uses, including those in Sync and TrelloGetBoards.
                    TrelloAuthorization.Default.AppKey = "YOUR_TRELLO_APP_KEY";
                    TrelloAuthorization.Default.UserToken = await Filewrite.loadDataByKey("TrelloUserCode", "");
                    var factory = new TrelloFactory();
                    var me = await factory.Me();
                    // An empty user name is taken as a rejected token; returning here also leaves
                    // eventkit unset.
                    if (me.UserName == "")
                    {
                        Filewrite.saveDataByKey("Trello", "No");
                        return;
                    }
                }
                catch(Exception e)
                {
                    // Offline or timed out, the stored token is kept for the next start.
                    if (!(e is TaskCanceledException) && Connectivity.NetworkAccess == NetworkAccess.Internet) Filewrite.saveDataByKey("Trello", "No");
                }
            }

            // A SyncEventInterface is resolved only on iOS; on other platforms eventkit stays
            // null.
            if (Device.RuntimePlatform == "iOS")
            {
                eventkit = DependencyService.Get<SyncEventInterface>();
            }
        }

        /// <summary>
        /// Sync new changes to homework
        /// </summary>
        public static async void Sync()
        {
            if (isSyncing) { return; }
            isSyncing = true;

            bool forgetPast = false;
            // The overwrite request is read once and reset at once, so it applies to this run
            // only; while it is set, every homework is sent again whatever the stored markers say.
            if(await Filewrite.loadDataByKey("SyncOverwrite", "false") == "true") { forgetPast = true; }
            Filewrite.saveDataByKey("SyncOverwrite", "false");

            /// Todoist
            /// 
            try
            {
                if (todoistClient != null)
                {
                    // Get ID of project if available
                    var projects = await todoistClient.Projects.GetAsync();
                    bool projectExist = false;
                    ComplexId projectID = new ComplexId();
                    // The first project named "VelleVan" is used. If none exists, one is created,
                    // so items always have a target project.
                    foreach (Project project in projects)
                    {
                        if (project.Name == "VelleVan")
                        {
                            projectExist = true;
                            projectID = project.Id;
                            break;
                        }
                    }
                    if (!projectExist)
                    {
                        projectID = await todoistClient.Projects.AddAsync(new Project("VelleVan"));
                    }

                    var transaction = todoistClient.CreateTransaction();
                    List<Homework> queued = new List<Homework>();

                    List<Homework> homeworks = MainProgram.Homeworks.homeworks;
                    for (int i = 0; i < homeworks.Count; i += 1)
                    {
                        Homework homework = homeworks[i];
                        if (forgetPast || (await Filewrite.loadDataByKey("todoist" + homework.homeworkID, "NULL") == "NULL"))
                        {
                            var item = new Item(homework.course + " - " + homework.desc, projectID);
                            item.DueDate = new DueDate(homework.parsedDatetime, true, null);
                            await transaction.Items.AddAsync(item);
                            queued.Add(homework);
                        }
                    }
                    await transaction.CommitAsync();
                    // Marking the homework as sent once the commit succeeded stops later runs from
                    // adding it again; a failed commit leaves it to the next run.
                    foreach (Homework homework in queued)
                    {
                        Filewrite.saveDataByKey("todoist" + homework.homeworkID, "SYNCED");
                    }
                }
            }
            catch (Exception ex) { Diagnostics.ReportError(ex, null); }

            /// Trello
            /// 
            try
            {
                if (await TrelloConnected())
                {
                    string boardID = await Filewrite.loadDataByKey("TrelloSyncBoard", "null");
                    string listID = await Filewrite.loadDataByKey("TrelloSyncList", "null");

                    // "null" is the default for unset keys, so both a board and a list must have
                    // been chosen; only the list ID is used to add cards.
                    if(boardID != "null" && listID != "null")
                    {
                        var factory = new TrelloFactory();
                        var list = factory.List(listID);

                        List<Homework> homeworks = MainProgram.Homeworks.homeworks;
                        for (int i = 0; i < homeworks.Count; i += 1)
                        {
                            Homework homework = homeworks[i];

                            if (forgetPast || (await Filewrite.loadDataByKey("trello" + homework.homeworkID, "NULL") == "NULL"))
                            {
                                // Cards are added and marked one at a time, so if an exception
                                // stops the loop, the cards already created keep their markers and
                                // are not sent again.
                                var card = await list.Cards.Add(homework.course);
                                // The card is due one day after parsedDatetime, so homework dated
                                // the 3rd gets a card due on the 4th.
                                card.DueDate = homework.parsedDatetime.AddDays(1);
                                card.Description = homework.desc;
                                await card.Refresh();
                                Filewrite.saveDataByKey("trello" + homework.homeworkID, "SYNCED");
                            }
                        }
                    }

                    
                }
            }
            catch (Exception ex) { Diagnostics.ReportError(ex, null); }
            
            // Both service blocks catch and report every exception, so a failure in either one
            // neither skips the other nor leaves this flag set.
            isSyncing = false;
        }

        /// <summary>
        /// Relies on the TrelloAuthorization defaults set by Init or TrelloVerification, and
        /// returns every board of the authorised user as a list.
        /// </summary>
        public static async Task<List<Manatee.Trello.IBoard>> TrelloGetBoards()
        {
            var factory = new TrelloFactory();
            var user = await factory.Me();
            
            return user.Boards.ToList();
        }
        
        /// <summary>
        /// Log into a todoist account
        /// </summary>
        /// <param name="email"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static async Task<bool> TodoistLogin(string email, string password)
        {
            // On success it stores the flag and email, puts the password in SecureStorage and
            // blanks the Filewrite copy. On failure it clears the client, returns false and leaves
            // the stored values as they were.
            var tokenlessClient = new TodoistTokenlessClient();
            try
            {
                todoistClient = await tokenlessClient.LoginAsync(email, password);
                Filewrite.saveDataByKey("Todoist", "Connected");
                Filewrite.saveDataByKey("Todoist_Email", email);
                await SecureStorage.SetAsync("Todoist_Password", password);
                Filewrite.saveDataByKey("Todoist_Password", "");
            } 
            catch(Exception)
            {
                todoistClient = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null result from SecureStorage means nothing is stored there. The Filewrite value is
        /// then used, and a non-empty one is moved into SecureStorage with its plain copy blanked.
        /// The result is "" when neither store has a password.
        /// </summary>
        private static async Task<string> LoadTodoistPassword()
        {
            string password = await SecureStorage.GetAsync("Todoist_Password");
            if (password == null)
            {
                password = await Filewrite.loadDataByKey("Todoist_Password", "");
                if (password != "")
                {
                    await SecureStorage.SetAsync("Todoist_Password", password);
                    Filewrite.saveDataByKey("Todoist_Password", "");
                }
            }
            return password;
        }

        /// <summary>
        /// Check if we have authenticated the existance of a todoist client
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> TodoistConnected()
        {
            // Only the exact string "Connected" counts; any other stored value, or none, reads as
            // disconnected.
            if(await Filewrite.loadDataByKey("Todoist", "No") == "Connected") { return true; }
            return false;
        }

        /// <summary>
        /// Check if the user has allowed access to trello
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> TrelloConnected()
        {
            if (await Filewrite.loadDataByKey("Trello", "No") == "Connected") { return true; }
            return false;
        }

        /// <summary>
        /// Stores the token and sets the flag to connected without contacting Trello, and always
        /// returns true; the user name check in Init on the next start is where a bad token clears
        /// the flag.
        /// </summary>
        public static async Task<bool> TrelloVerification(string code)
        {
            TrelloAuthorization.Default.AppKey = "YOUR_TRELLO_APP_KEY";
            TrelloAuthorization.Default.UserToken = code;
            Filewrite.saveDataByKey("Trello", "Connected");
            Filewrite.saveDataByKey("TrelloUserCode", code);
            return true;
        }

        /// <summary>
        /// Connecting to the reminders app is not supported; always reports failure
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> RemindersConnect()
        {
            return false;
        }
    }
}
