// Stand-in for Lottie.Forms: an animation view that shows nothing and keeps its properties.
using Xamarin.Forms;

namespace Lottie.Forms
{
    public enum AnimationSource { AssetOrBundle, Url, EmbeddedResource, Json, Stream }

    public enum RepeatMode { Infinite, Restart, Reverse }

    /// <summary>
    /// This view has no renderer and draws nothing, unlike Lottie.Forms, which plays the animation;
    /// its properties only hold their values.
    /// </summary>
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(object), typeof(AnimationView));
        public static readonly BindableProperty AnimationSourceProperty = BindableProperty.Create(nameof(AnimationSource), typeof(AnimationSource), typeof(AnimationView), AnimationSource.AssetOrBundle);
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), true);
        public static readonly BindableProperty RepeatModeProperty = BindableProperty.Create(nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView), RepeatMode.Restart);

        public object Animation
        {
            get => GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public AnimationSource AnimationSource
        {
            get => (AnimationSource)GetValue(AnimationSourceProperty);
            set => SetValue(AnimationSourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public RepeatMode RepeatMode
        {
            get => (RepeatMode)GetValue(RepeatModeProperty);
            set => SetValue(RepeatModeProperty, value);
        }
    }
}
