// Stand-in for ProgressRing.Forms.Plugin: a ring view that keeps its progress and colours.
using Xamarin.Forms;

namespace ProgressRingControl.Forms.Plugin
{
    /// <summary>
    /// This view has no renderer, so no ring is drawn, unlike the plug-in; its properties only keep
    /// their values.
    /// </summary>
    public class ProgressRing : View
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(ProgressRing), 0.0);
        public static readonly BindableProperty RingThicknessProperty = BindableProperty.Create(nameof(RingThickness), typeof(double), typeof(ProgressRing), 5.0);
        public static readonly BindableProperty RingBaseColorProperty = BindableProperty.Create(nameof(RingBaseColor), typeof(Color), typeof(ProgressRing), Color.Gray);
        public static readonly BindableProperty RingProgressColorProperty = BindableProperty.Create(nameof(RingProgressColor), typeof(Color), typeof(ProgressRing), Color.Accent);

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public double RingThickness
        {
            get => (double)GetValue(RingThicknessProperty);
            set => SetValue(RingThicknessProperty, value);
        }

        public Color RingBaseColor
        {
            get => (Color)GetValue(RingBaseColorProperty);
            set => SetValue(RingBaseColorProperty, value);
        }

        public Color RingProgressColor
        {
            get => (Color)GetValue(RingProgressColorProperty);
            set => SetValue(RingProgressColorProperty, value);
        }
    }
}
