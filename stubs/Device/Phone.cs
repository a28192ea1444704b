// Part of the device (no stand-in): the phone. It plays the Android system for the head's
// MainActivity (lifecycle, back key, the screen) on its own UI thread, takes one command at a
// time and returns the screen as text. The console program and the tests both drive it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Rg.Plugins.Popup.Services;
using VelleVan.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace VelleVan.Device
{
    /// <summary>
    /// Drives the app for the console and the tests. Start lets only one phone run at a time, using
    /// a static lock, and sets the screen size. It creates a UiThread and runs MainActivity's
    /// create, start and resume on it, then settles and returns the first screen. Run splits a
    /// command into at most three words and settles before and after it. Do dispatches the command
    /// to a handler that does its work on the UI thread through Invoke, then returns the command's
    /// problem followed by Screen. Screen moves escaped exceptions into Errors, adds browser notes,
    /// draws with ScreenText on the UI thread and then posts the work that drawing queued, and the
    /// numbers it draws are the ones later commands use. Settle waits, at most for cap, until the
    /// UI thread has been idle for Quiet, no HTTP request is counted in flight and no thread-pool
    /// work is pending.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        static readonly object startGate = new object();
        static Phone running;

        readonly ScreenText screen = new ScreenText();
        readonly List<string> notes = new List<string>();
        readonly List<Exception> errors = new List<Exception>();
        UiThread ui;
        MainActivity activity;

        /// <summary>How long the app must have had nothing to do before the screen is taken.</summary>
        public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(300);

        /// <summary>The longest a command waits for the app to settle.</summary>
        public TimeSpan Cap { get; set; } = TimeSpan.FromSeconds(15);

        /// <summary>Every exception that escaped the app's UI work so far (on a phone: crashes).</summary>
        public IReadOnlyList<Exception> Errors => errors;

        HeadlessPlatform Platform => activity?.Platform;

        /// <summary>
        /// Starts the app as Android does: a new UI thread, then MainActivity's OnCreate, OnStart
        /// and OnResume on it. A phone already running (this one or another) is stopped first.
        /// Returns the first screen (its numbers are the ones the next command uses).
        /// </summary>
        public string Start(bool tablet = false)
        {
            lock (startGate)
            {
                running?.Stop();
                running = this;
            }
            Xamarin.Forms.Platform.Android.Screen.Width = tablet ? 1200 : 400;
            Xamarin.Forms.Platform.Android.Screen.Height = 800;
            _ = NetworkWatch.Instance;
            Xamarin.Essentials.Browser.Opened += OnOpened;
            Launcher.UriOpened += OnOpened;
            ui = new UiThread();
            ui.Invoke(() =>
            {
                activity = new MainActivity();
                activity.PerformCreate(null);
                activity.PerformStart();
                activity.PerformResume();
            });
            Settle(Cap);
            return Screen();
        }

        /// <summary>Stops the app: its UI thread, its platform and its popups go.</summary>
        public void Stop()
        {
            if (ui == null)
            {
                return;
            }
            try
            {
                ui.Invoke(() =>
                {
                    foreach (var popup in PopupNavigation.Instance.PopupStack.ToList())
                    {
                        PopupNavigation.Instance.RemovePageAsync(popup);
                    }
                    Platform?.Dispose();
                }, TimeSpan.FromSeconds(10));
            }
            catch (TimeoutException)
            {
                // A blocked UI thread is dropped as it is.
            }
            Xamarin.Essentials.Browser.Opened -= OnOpened;
            Launcher.UriOpened -= OnOpened;
            ui.Dispose();
            ui = null;
            activity = null;
            lock (startGate)
            {
                if (running == this)
                {
                    running = null;
                }
            }
        }

        public void Dispose() => Stop();

        void OnOpened(string address)
        {
            lock (notes)
            {
                notes.Add("Browser opened: " + address);
            }
        }

        /// <summary>The screen now, numbered afresh (later commands use these numbers).</summary>
        public string Screen()
        {
            if (ui == null)
            {
                return "(the phone is off)\n";
            }
            var text = new StringBuilder();
            foreach (Exception error in ui.TakeErrors())
            {
                errors.Add(error);
                text.AppendLine("! the app failed: " + error.GetType().Name + ": " + error.Message + " " + FirstFrame(error));
            }
            lock (notes)
            {
                foreach (string note in notes)
                {
                    text.AppendLine("! " + note);
                }
                notes.Clear();
            }
            try
            {
                text.Append(ui.Invoke(() => screen.Draw(Platform), TimeSpan.FromSeconds(20)));
            }
            catch (TimeoutException)
            {
                // On a phone: "VelleVan isn't responding".
                return text.AppendLine("! the app is not responding: its UI thread has been busy for too long").ToString();
            }
            catch (Exception ex)
            {
                return text.AppendLine("! the screen could not be drawn: " + ex).ToString();
            }
            foreach (Action work in screen.TakeAfterDraw())
            {
                ui.Post(work);
            }
            return text.ToString();
        }

        static string FirstFrame(Exception error)
        {
            string frame = error.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            return frame == null ? "" : "(" + frame + ")";
        }

        /// <summary>Runs one command as the console does and returns the screen after it.</summary>
        public string Run(string command)
        {
            if (ui == null)
            {
                return "(the phone is off)\n";
            }
            string[] words = (command ?? "").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return Screen();
            }
            Settle(Cap);
            string problem;
            try
            {
                problem = Do(words);
            }
            catch (Exception ex)
            {
                problem = "the command failed: " + (ex is AggregateException a ? a.InnerException : ex);
            }
            if (words[0] == "quit")
            {
                return "";
            }
            return (problem != null ? "? " + problem + "\n" : "") + Screen();
        }

        /// <summary>Does the command; returns what went wrong, or null.</summary>
        string Do(string[] words)
        {
            switch (words[0])
            {
                case "tap":
                    return Act(words, 2, (target, rest) => Tap(target));
                case "type":
                    return Act(words, 3, (target, rest) => Type(target, rest));
                case "pick":
                    return Act(words, 3, (target, rest) => Pick(target, rest));
                case "go":
                    return Act(words, 3, (target, rest) =>
                    {
                        if (!(target.Element is WebView web)) return "that is not a web view";
                        screen.Load(web, rest);
                        return null;
                    });
                case "tab":
                    return Tab(words);
                case "back":
                    return OnUi(Back);
                case "pull":
                    return OnUi(Pull);
                case "wait":
                    if (words.Length > 1)
                    {
                        if (!double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds) || seconds < 0) return "wait takes a number of seconds";
                        Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    }
                    Settle(words.Length > 1 ? Cap : TimeSpan.FromSeconds(30));
                    return null;
                case "resume":
                    ui.Invoke(() =>
                    {
                        activity.PerformPause();
                        activity.PerformStop();
                    });
                    Settle(Cap);
                    ui.Invoke(() =>
                    {
                        activity.PerformRestart();
                        activity.PerformStart();
                        activity.PerformResume();
                    });
                    Settle(Cap);
                    return null;
                case "quit":
                    Stop();
                    return null;
                default:
                    return "unknown command; commands: tap N, type N TEXT, pick N INDEX, tab N, back, go N ADDRESS, pull, wait [SECONDS], resume, quit";
            }
        }

        /// <summary>Runs an action on a numbered target of the last screen, then lets the app settle.</summary>
        string Act(string[] words, int count, Func<Target, string, string> action)
        {
            if (words.Length < count || !int.TryParse(words[1], out int number))
            {
                return words[0] + (count == 2 ? " N" : " N " + (words[0] == "pick" ? "INDEX" : words[0] == "go" ? "ADDRESS" : "TEXT"));
            }
            if (number < 1 || number > screen.Targets.Count)
            {
                return "there is no number " + number + " on the screen";
            }
            Target target = screen.Targets[number - 1];
            string problem = ui.Invoke(() => action(target, words.Length > 2 ? words[2] : ""));
            Settle(Cap);
            return problem;
        }

        string OnUi(Func<string> action)
        {
            string problem = ui.Invoke(action);
            Settle(Cap);
            return problem;
        }

        static string Tap(Target target)
        {
            if (target.List != null)
            {
                var list = (SelectableItemsView)target.List;
                if (list.SelectionMode == SelectionMode.Multiple)
                {
                    if (!list.SelectedItems.Remove(target.Item)) list.SelectedItems.Add(target.Item);
                }
                else
                {
                    list.SelectedItem = target.Item;
                }
                return null;
            }
            if (target.ListView != null)
            {
                target.ListView.NotifyRowTapped(target.Row, ((ITemplatedItemsView<Cell>)target.ListView).TemplatedItems[target.Row]);
                return null;
            }
            if (target.Element is VisualElement visual && !visual.IsEnabled)
            {
                return "it is disabled";
            }
            switch (target.Element)
            {
                case Dialog dialog:
                    if (target.Button < 0) return "that is the dialog's text field: type N TEXT";
                    dialog.Choose(target.Button);
                    return null;
                case ToolbarItem item:
                    if (!item.IsEnabled) return "it is disabled";
                    ((IMenuItemController)item).Activate();
                    return null;
                case Button button:
                    ((IButtonController)button).SendClicked();
                    return null;
                case ImageButton imageButton:
                    ((IButtonController)imageButton).SendClicked();
                    return null;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    return null;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    foreach (TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        tap.SendTapped(view);
                    }
                    return null;
                // Tapping a text field or picker does not focus it or open a keyboard or chooser
                // as on a phone; the user is told which command writes or chooses instead.
                case Entry _:
                case Editor _:
                case SearchBar _:
                    return "to write in it: type N TEXT";
                case Picker _:
                case DatePicker _:
                    return "to choose: pick N INDEX";
                default:
                    return "nothing happens when it is tapped";
            }
        }

        static string Type(Target target, string text)
        {
            switch (target.Element)
            {
                case Dialog dialog when target.Button < 0:
                    dialog.Text = text;
                    return null;
                case Entry entry:
                    if (!entry.IsEnabled || entry.IsReadOnly) return "it is disabled";
                    // The whole text is set in one step and Completed is sent straight away,
                    // unlike typing on a phone, where each key changes the text and Completed
                    // waits for the return key.
                    entry.Text = text;
                    ((IEntryController)entry).SendCompleted();
                    return null;
                case Editor editor:
                    if (!editor.IsEnabled || editor.IsReadOnly) return "it is disabled";
                    editor.Text = text;
                    editor.SendCompleted();
                    return null;
                case SearchBar search:
                    search.Text = text;
                    search.OnSearchButtonPressed();
                    return null;
                default:
                    return "that is not a text field";
            }
        }

        static string Pick(Target target, string value)
        {
            if (!int.TryParse(value, out int index))
            {
                return "pick N INDEX: INDEX is a whole number";
            }
            switch (target.Element)
            {
                case Picker picker:
                    if (index < 0 || index >= picker.Items.Count) return "the picker has options 0 to " + (picker.Items.Count - 1);
                    picker.SelectedIndex = index;
                    return null;
                case DatePicker date:
                    // No calendar opens: INDEX counts days from today, so "pick 4 3" sets the date
                    // three days after today, and a negative INDEX gives a day in the past.
                    date.Date = DateTime.Today.AddDays(index);
                    return null;
                default:
                    return "that is not a picker";
            }
        }

        string Tab(string[] words)
        {
            if (words.Length < 2 || !int.TryParse(words[1], out int number))
            {
                return "tab N";
            }
            return OnUi(() =>
            {
                if (Platform.Dialogs.Count > 0) return "an alert is open";
                TabbedPage tabs = Platform.VisiblePages().OfType<TabbedPage>().LastOrDefault();
                if (tabs == null) return "no tabs are on the screen";
                if (number < 1 || number > tabs.Children.Count) return "the tabs are 1 to " + tabs.Children.Count;
                tabs.CurrentPage = tabs.Children[number - 1];
                return null;
            });
        }

        /// <summary>The back key: an open alert is cancelled, else the top popup handles it or closes, else the pages get it (a navigation page pops, a modal closes).</summary>
        string Back()
        {
            Dialog dialog = Platform.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                dialog.Cancel();
                return null;
            }
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                {
                    PopupNavigation.Instance.RemovePageAsync(popup);
                }
                return null;
            }
            // What FormsAppCompatActivity.OnBackPressed does; unhandled, Android would close the activity.
            if (!Platform.SendBackButtonPressed())
            {
                return "back on the first page: on a phone the app would close; it stays open here";
            }
            return null;
        }

        /// <summary>Pull to refresh on the first refresh view (or list view that allows it) on the screen.</summary>
        string Pull()
        {
            foreach (Page page in Platform.VisiblePages())
            {
                if (!(page is ContentPage content)) continue;
                foreach (Element element in Descendants(content.Content))
                {
                    if (element is RefreshView refresh && refresh.IsEnabled)
                    {
                        refresh.IsRefreshing = true;
                        return null;
                    }
                    if (element is ListView list && list.IsPullToRefreshEnabled)
                    {
                        list.BeginRefresh();
                        return null;
                    }
                }
            }
            return "nothing on the screen can be pulled to refresh";
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            yield return element;
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                foreach (Element e in Descendants(child))
                {
                    yield return e;
                }
            }
        }

        /// <summary>Waits until the UI thread has been idle for Quiet and no HTTP request is out (at most cap).</summary>
        void Settle(TimeSpan cap)
        {
            ui?.WaitUntilIdle(Quiet, cap, () => NetworkWatch.Instance.Busy || ThreadPool.PendingWorkItemCount > 0);
        }
    }
}
