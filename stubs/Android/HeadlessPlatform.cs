// Stand-in for Xamarin.Forms.Platform.Android's Platform (what its renderers do for pages): marks
// the pages as shown (IsPlatformEnabled) and gives them the screen's size, sends Appearing and
// Disappearing as the visible pages change (push, pop, modal, tab change, main page), catches
// DisplayAlert/DisplayActionSheet/DisplayPromptAsync as dialogs, and routes the back key.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class HeadlessPlatform : IDisposable
    {
        readonly List<Dialog> dialogs = new List<Dialog>();
        List<Page> appeared = new List<Page>();

        public HeadlessPlatform(Application application, UiThread uiThread)
        {
            Current?.Dispose();
            Current = this;
            Application = application;
            UiThread = uiThread;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Show(Dialog.ForAlert(this, args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => Show(Dialog.ForActionSheet(this, args)));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => Show(Dialog.ForPrompt(this, args)));
            UiThread.AfterWork += Refresh;
        }

        public static HeadlessPlatform Current { get; private set; }

        public Application Application { get; }
        public UiThread UiThread { get; }

        /// <summary>True once the activity has resumed: the pages are on the screen.</summary>
        public bool IsShown { get; set; }

        /// <summary>Open dialogs, the top one last.</summary>
        public IReadOnlyList<Dialog> Dialogs => dialogs;

        /// <summary>The root shown now: the top modal page, else the main page.</summary>
        public Page RootPage => Application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? Application.MainPage;

        /// <summary>The pages on the screen, outermost first: the root, then each container's current page.</summary>
        public List<Page> VisiblePages() => VisibleFrom(RootPage);

        /// <summary>A page and the pages it shows inside it, outermost first.</summary>
        public static List<Page> VisibleFrom(Page root)
        {
            var pages = new List<Page>();
            AddVisible(root, pages);
            return pages;
        }

        /// <summary>Whether a flyout page (MasterDetailPage too) shows its flyout: beside the detail on a tablet, or when presented.</summary>
        public static bool ShowsFlyout(Page page)
        {
            switch (page)
            {
                case FlyoutPage f: return f.IsPresented || ((IFlyoutPageController)f).ShouldShowSplitMode;
                default: return false;
            }
        }

        /// <summary>The child pages shown inside a page, in screen order.</summary>
        public static IEnumerable<Page> ShownChildren(Page page)
        {
            switch (page)
            {
                case FlyoutPage f:
                    if (ShowsFlyout(f)) yield return f.Flyout;
                    yield return f.Detail;
                    break;
                case IPageContainer<Page> container:
                    if (container.CurrentPage != null) yield return container.CurrentPage;
                    break;
            }
        }

        static void AddVisible(Page page, List<Page> pages)
        {
            if (page == null)
            {
                return;
            }
            pages.Add(page);
            foreach (Page child in ShownChildren(page))
            {
                AddVisible(child, pages);
            }
        }

        /// <summary>Every page that has a place on the screen (all tabs, all stacked pages, all modals).</summary>
        IEnumerable<Page> AllPages()
        {
            var roots = new List<Page> { Application.MainPage };
            if (Application.MainPage != null)
            {
                roots.AddRange(Application.MainPage.Navigation.ModalStack);
            }
            return roots.Where(p => p != null).SelectMany(Descendants);
        }

        static IEnumerable<Page> Descendants(Page page)
        {
            yield return page;
            IEnumerable<Page> children;
            switch (page)
            {
                case NavigationPage n: children = n.Navigation.NavigationStack; break;
                case FlyoutPage f: children = new[] { f.Flyout, f.Detail }; break;
                case TabbedPage t: children = t.Children; break;
                case CarouselPage c: children = c.Children; break;
                default: children = Enumerable.Empty<Page>(); break;
            }
            foreach (Page child in children.Where(c => c != null).ToList())
            {
                foreach (Page p in Descendants(child))
                {
                    yield return p;
                }
            }
        }

        /// <summary>After each piece of UI work: what renderers do when pages come and go.</summary>
        void Refresh()
        {
            if (Current != this || Application.MainPage == null)
            {
                return;
            }
            // Appearing handlers may navigate again; a few rounds settle it.
            for (int round = 0; round < 10; round++)
            {
                foreach (Page page in AllPages().ToList())
                {
                    page.IsPlatformEnabled = true;
                    page.Layout(new Rectangle(0, 0, Screen.Width, Screen.Height));
                }
                if (!IsShown)
                {
                    return;
                }
                List<Page> now = VisiblePages();
                if (now.SequenceEqual(appeared))
                {
                    return;
                }
                List<Page> gone = appeared.Where(p => !now.Contains(p)).Reverse().ToList();
                List<Page> come = now.Where(p => !appeared.Contains(p)).ToList();
                appeared = now;
                foreach (Page page in gone)
                {
                    page.SendDisappearing();
                }
                foreach (Page page in come)
                {
                    page.SendAppearing();
                }
            }
        }

        /// <summary>The back key: Page.SendBackButtonPressed on the root pops a navigation page or a modal.</summary>
        public bool SendBackButtonPressed()
        {
            return RootPage?.SendBackButtonPressed() ?? false;
        }

        /// <summary>The screen goes (the activity is gone): its pages lose their renderers, so what they still ask for (an alert) waits.</summary>
        public void Dispose()
        {
            foreach (Page page in AllPages().ToList())
            {
                page.IsPlatformEnabled = false;
            }
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            UiThread.AfterWork -= Refresh;
            if (Current == this)
            {
                Current = null;
            }
        }

        /// <summary>A dialog opens on the UI thread, wherever the app asked for it.</summary>
        void Show(Dialog dialog)
        {
            if (UiThread.IsCurrent)
            {
                dialogs.Add(dialog);
            }
            else
            {
                UiThread.Post(() => dialogs.Add(dialog));
            }
        }

        internal void Close(Dialog dialog) => dialogs.Remove(dialog);
    }

    /// <summary>An alert, action sheet or prompt on the screen; choosing a button closes it.</summary>
    public sealed class Dialog
    {
        HeadlessPlatform platform;
        Action<int> answer;

        public string Title { get; private set; }
        public string Message { get; private set; }
        public IReadOnlyList<string> Buttons { get; private set; }

        /// <summary>A prompt has a text field: the entered text, or null for other dialogs.</summary>
        public string Text { get; set; }
        public string Placeholder { get; private set; }
        public bool HasEntry { get; private set; }

        /// <summary>Presses the button with this index (0-based).</summary>
        public void Choose(int index)
        {
            if (index < 0 || index >= Buttons.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            platform.Close(this);
            answer(index);
        }

        /// <summary>The back key: the dialog closes as cancelled.</summary>
        public void Cancel()
        {
            platform.Close(this);
            answer(-1);
        }

        internal static Dialog ForAlert(HeadlessPlatform platform, AlertArguments args)
        {
            var buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToList();
            return new Dialog
            {
                platform = platform,
                Title = args.Title,
                Message = args.Message,
                Buttons = buttons,
                answer = i => args.SetResult(i == 0 && args.Accept != null),
            };
        }

        internal static Dialog ForActionSheet(HeadlessPlatform platform, ActionSheetArguments args)
        {
            var buttons = new List<string>();
            if (args.Destruction != null) buttons.Add(args.Destruction);
            buttons.AddRange(args.Buttons ?? Enumerable.Empty<string>());
            if (args.Cancel != null) buttons.Add(args.Cancel);
            return new Dialog
            {
                platform = platform,
                Title = args.Title,
                Buttons = buttons,
                answer = i => args.SetResult(i >= 0 ? buttons[i] : args.Cancel),
            };
        }

        internal static Dialog ForPrompt(HeadlessPlatform platform, PromptArguments args)
        {
            var buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToList();
            Dialog dialog = null;
            dialog = new Dialog
            {
                platform = platform,
                Title = args.Title,
                Message = args.Message,
                Buttons = buttons,
                HasEntry = true,
                Text = args.InitialValue ?? "",
                Placeholder = args.Placeholder,
                answer = i => args.SetResult(i == 0 && args.Accept != null ? dialog.Text : null),
            };
            return dialog;
        }
    }
}
