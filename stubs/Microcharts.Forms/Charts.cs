// Stand-in for Microcharts and Microcharts.Forms: charts keep their entries and settings, and the
// chart view holds the chart it is given (there is no drawing without a renderer).
using System.Collections.Generic;
using SkiaSharp;
using Xamarin.Forms;

namespace Microcharts
{
    public enum Orientation { Default, Horizontal, Vertical }

    public class ChartEntry
    {
        public ChartEntry(float value)
        {
            Value = value;
        }

        public float Value { get; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public SKColor Color { get; set; }
    }

    public abstract class Chart
    {
        public IEnumerable<ChartEntry> Entries { get; set; }
        public float MaxValue { get; set; }
        public SKColor BackgroundColor { get; set; }
        public float LabelTextSize { get; set; }
        public Orientation LabelOrientation { get; set; }
        public Orientation ValueLabelOrientation { get; set; }
    }

    public class LineChart : Chart
    {
        public float LineSize { get; set; }
    }

    public class BarChart : Chart
    {
    }
}

namespace Microcharts.Forms
{
    public class ChartView : View
    {
        public static readonly BindableProperty ChartProperty = BindableProperty.Create(nameof(Chart), typeof(Chart), typeof(ChartView));

        public Chart Chart
        {
            get => (Chart)GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }
    }
}
