// Stand-in for Microcharts and Microcharts.Forms: charts keep their entries and settings, and the
// chart view holds the chart it is given and, with no renderer to draw it, shows it as a line of
// text: the chart's kind and its entries' values.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
    public class ChartView : ContentView
    {
        public static readonly BindableProperty ChartProperty = BindableProperty.Create(nameof(Chart), typeof(Chart), typeof(ChartView),
            propertyChanged: (b, o, n) => ((ChartView)b).Content = n is Chart chart
                ? new Label { Text = chart.GetType().Name + ": " + string.Join(" ", (chart.Entries ?? Enumerable.Empty<ChartEntry>()).Select(e => e.Value.ToString("0.#", CultureInfo.InvariantCulture))) }
                : null);

        public Chart Chart
        {
            get => (Chart)GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }
    }
}
