// Stand-in for Xamarin.CommunityToolkit: StateLayout really shows the StateView whose key is the
// current state; the touch and tint effects keep their values only (there is no renderer).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum LayoutState { None, Loading, Saving, Success, Error, Empty, Custom }

    public class StateView : ContentView
    {
        public static readonly BindableProperty StateKeyProperty = BindableProperty.Create(nameof(StateKey), typeof(LayoutState), typeof(StateView), LayoutState.None);

        public LayoutState StateKey
        {
            get => (LayoutState)GetValue(StateKeyProperty);
            set => SetValue(StateKeyProperty, value);
        }
    }

    public static class StateLayout
    {
        public static readonly BindableProperty CurrentStateProperty = BindableProperty.CreateAttached("CurrentState", typeof(LayoutState), typeof(StateLayout), LayoutState.None, propertyChanged: (b, o, n) => Update(b));

        public static readonly BindableProperty StateViewsProperty = BindableProperty.CreateAttached("StateViews", typeof(IList<StateView>), typeof(StateLayout), null, defaultValueCreator: b =>
        {
            var views = new ObservableCollection<StateView>();
            views.CollectionChanged += (s, e) => Update(b);
            return views;
        });

        static readonly BindableProperty OriginalChildrenProperty = BindableProperty.CreateAttached("OriginalChildren", typeof(List<View>), typeof(StateLayout), null);

        public static LayoutState GetCurrentState(BindableObject b) => (LayoutState)b.GetValue(CurrentStateProperty);
        public static void SetCurrentState(BindableObject b, LayoutState value) => b.SetValue(CurrentStateProperty, value);
        public static IList<StateView> GetStateViews(BindableObject b) => (IList<StateView>)b.GetValue(StateViewsProperty);
        public static void SetStateViews(BindableObject b, IList<StateView> value) => b.SetValue(StateViewsProperty, value);

        /// <summary>
        /// Shows the StateView of the current state in place of the layout's children; state None
        /// brings the original children back, and a state with no StateView keeps what is shown.
        /// </summary>
        static void Update(BindableObject b)
        {
            if (!(b is Layout<View> layout))
            {
                return;
            }
            var original = (List<View>)layout.GetValue(OriginalChildrenProperty);
            if (original == null)
            {
                original = layout.Children.Where(c => !(c is StateView)).ToList();
                layout.SetValue(OriginalChildrenProperty, original);
            }
            LayoutState state = GetCurrentState(layout);
            IEnumerable<View> shown = state == LayoutState.None ? original : GetStateViews(layout).Where(v => v.StateKey == state).Take(1).Cast<View>().ToList();
            if (!shown.Any() || shown.SequenceEqual(layout.Children))
            {
                return;
            }
            layout.Children.Clear();
            foreach (View view in shown)
            {
                layout.Children.Add(view);
            }
        }
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    public static class TouchEffect
    {
        /// <summary>
        /// Setting these values changes nothing on screen in this stub. In the toolkit they attach
        /// a TouchEffect, so a press scales the view to PressedScale over AnimationDuration
        /// milliseconds, using AnimationEasing.
        /// </summary>
        public static readonly BindableProperty AnimationDurationProperty = BindableProperty.CreateAttached("AnimationDuration", typeof(int), typeof(TouchEffect), 0);
        public static readonly BindableProperty AnimationEasingProperty = BindableProperty.CreateAttached("AnimationEasing", typeof(Easing), typeof(TouchEffect), null);
        public static readonly BindableProperty PressedScaleProperty = BindableProperty.CreateAttached("PressedScale", typeof(double), typeof(TouchEffect), 1.0);

        public static int GetAnimationDuration(BindableObject b) => (int)b.GetValue(AnimationDurationProperty);
        public static void SetAnimationDuration(BindableObject b, int value) => b.SetValue(AnimationDurationProperty, value);
        public static Easing GetAnimationEasing(BindableObject b) => (Easing)b.GetValue(AnimationEasingProperty);
        public static void SetAnimationEasing(BindableObject b, Easing value) => b.SetValue(AnimationEasingProperty, value);
        public static double GetPressedScale(BindableObject b) => (double)b.GetValue(PressedScaleProperty);
        public static void SetPressedScale(BindableObject b, double value) => b.SetValue(PressedScaleProperty, value);
    }

    public static class IconTintColorEffect
    {
        /// <summary>
        /// Only the value is kept here; the toolkit's effect tints the element's icon or image with
        /// this color.
        /// </summary>
        public static readonly BindableProperty TintColorProperty = BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(IconTintColorEffect), default(Color));

        public static Color GetTintColor(BindableObject b) => (Color)b.GetValue(TintColorProperty);
        public static void SetTintColor(BindableObject b, Color value) => b.SetValue(TintColorProperty, value);
    }
}

namespace Xamarin.CommunityToolkit.Markup
{
    public static class ElementExtensions
    {
        public static T Bind<T>(this T bindable, BindableProperty targetProperty, string path) where T : BindableObject
        {
            bindable.SetBinding(targetProperty, path);
            return bindable;
        }

        public static T DynamicResource<T>(this T element, BindableProperty property, string key) where T : Element
        {
            element.SetDynamicResource(property, key);
            return element;
        }
    }
}
