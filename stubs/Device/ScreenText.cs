// Part of the device (no stand-in): draws what the phone shows as text, numbering what a command
// can act on. It does what renderers do for lists and web views, as plainly as it can: a list
// shows every item (built from ItemTemplate with the item as BindingContext), a web view loads
// its address (Navigating, then Navigated).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace VelleVan.Device
{
    /// <summary>Something on the screen that a number stands for.</summary>
    sealed class Target
    {
        public object Element;   // a view, a toolbar item, a web view, a dialog
        public ItemsView List;   // with Item: a list item
        public object Item;
        public ListView ListView; // with Row: a list view row
        public int Row;
        public int Button = -1;  // with Element a Dialog: its button (-1: its text field)
    }

    sealed class ScreenText
    {
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, (DataTemplate template, View view)>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, (DataTemplate, View)>>();
        readonly ConditionalWeakTable<ItemsView, StrongBox<int>> thresholdRaisedAt = new ConditionalWeakTable<ItemsView, StrongBox<int>>();
        readonly ConditionalWeakTable<WebView, StrongBox<string>> loaded = new ConditionalWeakTable<WebView, StrongBox<string>>();
        readonly List<Action> afterDraw = new List<Action>();
        List<string> lines = new List<string>();
        bool actionable;

        /// <summary>What the numbers of the last screen stand for: number N is Targets[N - 1].</summary>
        public List<Target> Targets { get; private set; } = new List<Target>();

        /// <summary>Work for the UI thread once the screen is out: lists that reached their end, pages that web views load.</summary>
        public List<Action> TakeAfterDraw()
        {
            var taken = new List<Action>(afterDraw);
            afterDraw.Clear();
            return taken;
        }

        public string Draw(HeadlessPlatform platform)
        {
            Targets = new List<Target>();
            lines = new List<string>();
            afterDraw.Clear();
            Application app = platform.Application;
            if (app.MainPage == null)
            {
                return "(nothing on the screen)\n";
            }
            Dialog dialog = platform.Dialogs.LastOrDefault();
            List<PopupPage> popups = PopupNavigation.Instance.PopupStack.ToList();

            IReadOnlyList<Page> modals = app.MainPage.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                List<Page> behind = HeadlessPlatform.VisibleFrom(app.MainPage);
                string tabs = string.Concat(behind.OfType<TabbedPage>().Select(t => " | tabs: " + TabList(t)));
                lines.Add("(behind: " + Header(behind) + tabs + ")");
            }

            actionable = dialog == null && popups.All(p => p.BackgroundInputTransparent);
            DrawPages(platform.VisiblePages());

            for (int i = 0; i < popups.Count; i++)
            {
                actionable = dialog == null && popups.Skip(i + 1).All(p => p.BackgroundInputTransparent);
                lines.Add("-- popup --");
                DrawElement(popups[i].Content);
            }

            if (dialog != null)
            {
                actionable = true;
                lines.Add("-- alert --");
                if (!string.IsNullOrEmpty(dialog.Title)) lines.Add(dialog.Title);
                if (!string.IsNullOrEmpty(dialog.Message)) lines.AddRange(dialog.Message.Split('\n'));
                if (dialog.HasEntry)
                {
                    lines.Add(Numbered(new Target { Element = dialog }, $"Entry ({dialog.Placeholder}): \"{dialog.Text}\""));
                }
                for (int i = 0; i < dialog.Buttons.Count; i++)
                {
                    lines.Add(Numbered(new Target { Element = dialog, Button = i }, $"Button \"{dialog.Buttons[i]}\""));
                }
            }
            return string.Join("\n", lines) + "\n";
        }

        static List<Page> Leaves(List<Page> chain) => chain.Where(p => !HeadlessPlatform.ShownChildren(p).Any()).ToList();

        /// <summary>The titles of the innermost pages; a page in a navigation page shows the stack's path.</summary>
        static string Header(List<Page> chain)
        {
            return string.Join(" | ", Leaves(chain).Select(page => page.Parent is NavigationPage nav
                ? string.Join(" > ", nav.Navigation.NavigationStack.Select(p => p.Title))
                : page.Title));
        }

        static string TabList(TabbedPage tabs)
        {
            return string.Join(" | ", tabs.Children.Select((c, i) => $"{i + 1} {c.Title}{(c == tabs.CurrentPage ? "*" : "")}"));
        }

        void DrawPages(List<Page> chain)
        {
            lines.Add("== " + Header(chain) + " ==");
            foreach (TabbedPage tabs in chain.OfType<TabbedPage>())
            {
                lines.Add("Tabs: " + TabList(tabs) + "   (tab N)");
            }
            List<ToolbarItem> toolbar = chain.SelectMany(p => p.ToolbarItems).ToList();
            if (toolbar.Count > 0)
            {
                lines.Add("Toolbar: " + string.Join("  ", toolbar.Select(t => Numbered(new Target { Element = t }, t.Text ?? "(icon " + (t.IconImageSource as FileImageSource)?.File + ")"))));
            }
            List<Page> leaves = Leaves(chain);
            foreach (Page page in leaves)
            {
                if (leaves.Count > 1)
                {
                    lines.Add("-- " + page.Title + " --");
                }
                if (page.IsBusy)
                {
                    lines.Add("(busy...)");
                }
                if (page is ContentPage content)
                {
                    DrawElement(content.Content);
                }
            }
        }

        string Numbered(Target target, string text)
        {
            if (!actionable)
            {
                return text;
            }
            Targets.Add(target);
            return $"[{Targets.Count}] {text}";
        }

        /// <summary>Draws the element's lines into a list of their own (for a group or a list item).</summary>
        List<string> Collect(Action draw)
        {
            List<string> outer = lines;
            lines = new List<string>();
            draw();
            List<string> inner = lines;
            lines = outer;
            return inner;
        }

        /// <summary>A header followed by the group's first line; its other lines are indented below.</summary>
        void AddGroup(string header, List<string> inner)
        {
            lines.Add(header + " " + inner[0]);
            lines.AddRange(inner.Skip(1).Select(l => "    " + l));
        }

        void DrawElement(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            // A view with a tap gesture gets a number even when its InputTransparent is set,
            // whereas in Xamarin.Forms such a view receives no touches and its gestures do not
            // fire.
            if (element is View view && !(element is Button) && !(element is ImageButton) && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                string header = Numbered(new Target { Element = view }, "(tap)");
                List<string> inner = Collect(() => DrawOwn(view));
                AddGroup(header, inner.Count > 0 ? inner : new List<string> { "(" + view.GetType().Name + ")" });
                return;
            }
            DrawOwn(element);
        }

        void DrawOwn(Element element)
        {
            switch (element)
            {
                case Label label:
                    // All of the text is kept, line by line: MaxLines and LineBreakMode, which a
                    // Xamarin.Forms renderer uses to cut a label short, are not applied here.
                    string text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        lines.AddRange(text.Trim().Split('\n').Select(l => l.TrimEnd('\r')));
                    }
                    return;
                case Button button:
                    lines.Add(Numbered(new Target { Element = button }, $"Button \"{button.Text}\"{Disabled(button)}"));
                    return;
                case ImageButton imageButton:
                    lines.Add(Numbered(new Target { Element = imageButton }, $"ImageButton ({imageButton.Source}){Disabled(imageButton)}"));
                    return;
                case Entry entry:
                    lines.Add(Numbered(new Target { Element = entry }, $"Entry ({entry.Placeholder}): \"{(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}\"{Disabled(entry)}"));
                    return;
                case Editor editor:
                    lines.Add(Numbered(new Target { Element = editor }, $"Editor ({editor.Placeholder}): \"{editor.Text}\"{Disabled(editor)}"));
                    return;
                case SearchBar search:
                    lines.Add(Numbered(new Target { Element = search }, $"SearchBar ({search.Placeholder}): \"{search.Text}\""));
                    return;
                case Switch toggle:
                    lines.Add(Numbered(new Target { Element = toggle }, "Switch: " + (toggle.IsToggled ? "on" : "off") + Disabled(toggle)));
                    return;
                case CheckBox check:
                    lines.Add(Numbered(new Target { Element = check }, "CheckBox: " + (check.IsChecked ? "[x]" : "[ ]") + Disabled(check)));
                    return;
                case Picker picker:
                    string options = string.Join(" | ", picker.Items.Select((item, i) => $"{i} {item}"));
                    lines.Add(Numbered(new Target { Element = picker }, $"Picker ({picker.Title}): {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(none)")}   [{options}]"));
                    return;
                case DatePicker date:
                    lines.Add(Numbered(new Target { Element = date }, "DatePicker: " + date.Date.ToString("ddd yyyy-MM-dd", CultureInfo.InvariantCulture) + "   (pick N DAYS-FROM-TODAY)"));
                    return;
                case TimePicker time:
                    // A time picker gets no number, so no command reaches it here, while on an
                    // Android device a tap on it opens the platform's time dialog.
                    lines.Add("TimePicker: " + time.Time.ToString(@"hh\:mm"));
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning) lines.Add("(loading...)");
                    return;
                case WebView web:
                    DrawWebView(web);
                    return;
                case ListView list:
                    DrawListView(list);
                    return;
                case ItemsView items:
                    DrawItems(items);
                    return;
                case RefreshView refresh:
                    if (refresh.IsRefreshing) lines.Add("(refreshing...)");
                    break;
            }
            List<Element> children = ((IElementController)element).LogicalChildren.ToList();
            switch (element)
            {
                case Grid _:
                    foreach (var row in children.GroupBy(c => Grid.GetRow(c)).OrderBy(g => g.Key))
                    {
                        DrawRow(row.OrderBy(c => Grid.GetColumn(c)));
                    }
                    return;
                case StackLayout stack when stack.Orientation == StackOrientation.Horizontal:
                case FlexLayout flex when flex.Direction == FlexDirection.Row:
                    DrawRow(children);
                    return;
            }
            foreach (Element child in children)
            {
                DrawElement(child);
            }
        }

        /// <summary>Side-by-side elements: on one line when each takes one line, else one below the other.</summary>
        void DrawRow(IEnumerable<Element> children)
        {
            List<List<string>> parts = children.Select(c => Collect(() => DrawElement(c))).Where(p => p.Count > 0).ToList();
            if (parts.Count > 1 && parts.All(p => p.Count == 1))
            {
                lines.Add(string.Join("  ", parts.Select(p => p[0])));
                return;
            }
            foreach (List<string> part in parts)
            {
                lines.AddRange(part);
            }
        }

        static string Disabled(VisualElement view) => view.IsEnabled ? "" : " (disabled)";

        void DrawWebView(WebView web)
        {
            if (!loaded.TryGetValue(web, out StrongBox<string> shown))
            {
                shown = new StrongBox<string>();
                loaded.Add(web, shown);
                // A renderer answers script calls; there is no script engine here, so they give null.
                ((IWebViewController)web).EvaluateJavaScriptRequested += script => Task.FromResult<string>(null);
            }
            switch (web.Source)
            {
                case UrlWebViewSource url:
                    // Only the address is shown; no page is fetched or drawn, whereas a
                    // Xamarin.Forms renderer loads the address and displays the page.
                    lines.Add(Numbered(new Target { Element = web }, "WebView: " + url.Url + "   (go N ADDRESS)"));
                    if (url.Url != null && shown.Value != url.Url)
                    {
                        shown.Value = url.Url;
                        afterDraw.Add(() => Load(web, url.Url, setSource: false));
                    }
                    return;
                case HtmlWebViewSource html:
                    // The start of the HTML, less what is not shown (doctype, head, styles, scripts).
                    string start = Regex.Replace(html.Html ?? "", @"<!DOCTYPE[^>]*>|<head.*?</head>|<style.*?</style>|<script.*?</script>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    start = Regex.Replace(start, @"\s+", " ").Trim();
                    // HTML is shown as its source text with its remaining tags included and cut at
                    // 100 characters, while a renderer lays the HTML out as a page.
                    lines.Add(Numbered(new Target { Element = web }, "WebView (HTML): " + (start.Length > 100 ? start.Substring(0, 100) + "..." : start)));
                    return;
                default:
                    lines.Add(Numbered(new Target { Element = web }, "WebView: (empty)"));
                    return;
            }
        }

        /// <summary>The web view goes to an address as a renderer does: Navigating (which may cancel), then the source is set from the platform, then Navigated.</summary>
        public void Load(WebView web, string address, bool setSource = true)
        {
            var source = new UrlWebViewSource { Url = address };
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, address);
            web.SendNavigating(navigating);
            if (navigating.Cancel)
            {
                return;
            }
            if (setSource)
            {
                loaded.GetOrCreateValue(web).Value = address;
                ((IElementController)web).SetValueFromRenderer(WebView.SourceProperty, source);
            }
            // Navigated is sent with Success right after Navigating, with nothing loaded in
            // between; a renderer sends it once the load ends and can report Failure or Timeout
            // instead.
            web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, address, WebNavigationResult.Success));
        }

        void DrawItems(ItemsView list)
        {
            List<object> items = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var structured = list as StructuredItemsView;
            DrawDecoration(list, structured?.Header, structured?.HeaderTemplate);

            Dictionary<object, (DataTemplate template, View view)> views = itemViews.GetValue(list, _ => new Dictionary<object, (DataTemplate, View)>(ReferenceEqualityComparer.Instance));
            var used = new HashSet<object>(ReferenceEqualityComparer.Instance);
            if (list is GroupableItemsView groupable && groupable.IsGrouped)
            {
                foreach (object group in items)
                {
                    DrawDecoration(list, group, groupable.GroupHeaderTemplate);
                    foreach (object item in (group as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                    {
                        DrawItem(list, item, views, used);
                    }
                }
            }
            else
            {
                foreach (object item in items)
                {
                    DrawItem(list, item, views, used);
                }
            }
            foreach (object gone in views.Keys.Where(k => !used.Contains(k)).ToList())
            {
                list.RemoveLogicalChild(views[gone].view);
                views.Remove(gone);
            }

            if (items.Count == 0)
            {
                DrawDecoration(list, list.EmptyView, list.EmptyViewTemplate);
            }
            DrawDecoration(list, structured?.Footer, structured?.FooterTemplate);

            // The whole list is on the screen, so its end is in view: a renderer raises this once
            // for each new length of the list.
            StrongBox<int> raisedAt = thresholdRaisedAt.GetValue(list, _ => new StrongBox<int>(-1));
            if (list.RemainingItemsThreshold >= 0 && raisedAt.Value != items.Count)
            {
                raisedAt.Value = items.Count;
                afterDraw.Add(list.SendRemainingItemsThresholdReached);
            }
        }

        /// <summary>A header, footer, group header or empty view: a string, a view, or a template for the value.</summary>
        void DrawDecoration(ItemsView list, object value, DataTemplate template)
        {
            if (template != null)
            {
                DataTemplate chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(value, list) : template;
                if (chosen?.CreateContent() is View made)
                {
                    made.BindingContext = value ?? list.BindingContext;
                    list.AddLogicalChild(made);
                    DrawElement(made);
                    list.RemoveLogicalChild(made);
                }
            }
            else if (value is View view)
            {
                if (view.Parent == null)
                {
                    list.AddLogicalChild(view);
                }
                DrawElement(view);
            }
            else if (value != null)
            {
                lines.Add(value.ToString());
            }
        }

        void DrawItem(ItemsView list, object item, Dictionary<object, (DataTemplate template, View view)> views, HashSet<object> used)
        {
            if (item == null)
            {
                return;
            }
            used.Add(item);
            var selectable = list as SelectableItemsView;
            bool canSelect = selectable != null && selectable.SelectionMode != SelectionMode.None;
            bool selected = selectable != null && (Equals(selectable.SelectedItem, item) || (selectable.SelectedItems?.Contains(item) ?? false));
            string header = canSelect ? Numbered(new Target { List = list, Item = item }, "-") : "-";
            if (selected)
            {
                header += " (selected)";
            }

            DataTemplate template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
            if (template == null)
            {
                lines.Add(header + " " + item);
                return;
            }
            if (!views.TryGetValue(item, out var made) || made.template != template)
            {
                if (made.view != null)
                {
                    list.RemoveLogicalChild(made.view);
                }
                object content = template.CreateContent();
                View view = content as View ?? (content as ViewCell)?.View;
                if (view == null)
                {
                    lines.Add(header + " " + item);
                    return;
                }
                view.BindingContext = item;
                list.AddLogicalChild(view);
                made = (template, view);
                views[item] = made;
            }
            List<string> inner = Collect(() => DrawElement(made.view));
            AddGroup(header, inner.Count > 0 ? inner : new List<string> { item.ToString() });
        }

        void DrawListView(ListView list)
        {
            if (list.IsRefreshing)
            {
                lines.Add("(refreshing...)");
            }
            // Only the rows are drawn: the list view's Header and Footer, which a Xamarin.Forms
            // renderer shows around the rows, are left out here.
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int row = 0; row < cells.Count; row++)
            {
                Cell cell = cells[row];
                string header = Numbered(new Target { ListView = list, Row = row }, "-");
                List<string> inner = Collect(() =>
                {
                    switch (cell)
                    {
                        case ViewCell viewCell: DrawElement(viewCell.View); break;
                        case TextCell textCell:
                            lines.Add(textCell.Text ?? "");
                            if (!string.IsNullOrEmpty(textCell.Detail)) lines.Add(textCell.Detail);
                            break;
                    }
                });
                // A cell that is neither a ViewCell nor a TextCell, such as a SwitchCell or an
                // EntryCell, draws only its binding context's text here, where a renderer shows
                // its switch or entry; an ImageCell, being a TextCell, shows its text but not its
                // image.
                AddGroup(header, inner.Count > 0 ? inner : new List<string> { cell.BindingContext?.ToString() ?? "" });
            }
        }
    }
}
