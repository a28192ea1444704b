// Stand-in for Rg.Plugins.Popup: popup pages really push onto and pop off a popup stack that the
// device shows above the app's pages; animations are kept as plain values.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>Called by the platform head before Forms starts; the stand-in has nothing to set up.</summary>
        public static void Init(object context)
        {
        }
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { None, Top, Bottom, Left, Right, Center }
}

namespace Rg.Plugins.Popup.Animations
{
    public interface IPopupAnimation
    {
    }

    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));
        public static readonly BindableProperty BackgroundInputTransparentProperty = BindableProperty.Create(nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage), false);
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public bool BackgroundInputTransparent
        {
            get => (bool)GetValue(BackgroundInputTransparentProperty);
            set => SetValue(BackgroundInputTransparentProperty, value);
        }

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();

        /// <summary>The shown popups, the top one last.</summary>
        public IReadOnlyList<PopupPage> PopupStack => stack.AsReadOnly();

        /// <summary>
        /// The animate flag and the page's Animation are ignored and the page is added at once,
        /// whereas Rg.Plugins.Popup plays the animation before the push completes.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            // Like the real plug-in, a popup lives under the application so that its
            // StaticResource and DynamicResource values resolve.
            page.Parent = Application.Current;
            page.IsPlatformEnabled = true;
            stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (stack.Remove(page))
            {
                page.SendDisappearing();
            }
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            return stack.Count > 0 ? RemovePageAsync(stack[stack.Count - 1], animate) : Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page, animate);
        }

        public static Task RemovePopupPageAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.RemovePageAsync(page, animate);
        }
    }
}
