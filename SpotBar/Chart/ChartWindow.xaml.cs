using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using SpotBar.Core.Formatting;
using SpotBar.Core.Licensing;
using SpotBar.Core.Models;
using SpotBar.Core.Networking;
using SpotBar.Core.Pricing;
using SpotBar.Core.Settings;
using static SpotBar.Popover.PopoverWindow;

namespace SpotBar.Chart;

/// <summary>
/// A metal's price history: one button per <see cref="TimeRange"/>, and for the selected range a
/// sparkline scaled to the window with the last value and the change over the range.
/// </summary>
public partial class ChartWindow : Window
{
    private readonly IPricingProxyClient _client;
    private readonly MetalPricingService _pricing;
    private readonly SettingsStore _settings;
    private readonly LicenseStore _license;
    private readonly MetalSeries _metal;
    private TimeRange _range;

    public ChartWindow(
        IPricingProxyClient client,
        MetalPricingService pricing,
        SettingsStore settings,
        LicenseStore license,
        MetalSeries metal)
    {
        _client = client;
        _pricing = pricing;
        _settings = settings;
        _license = license;
        _metal = metal;
        InitializeComponent();
        Title = $"{metal.DisplayName()} chart";
        // Load is async void, so the constructor returns before the history arrives and the window
        // stays empty until then.
        Load(TimeRange.OneDay);
    }

    /// <summary>Fetches the range's history and rebuilds the window; a failed fetch shows an error line.</summary>
    private async void Load(TimeRange range)
    {
        // This is set before the await so that a later click overwrites it, and the check after
        // the await can drop this load's result.
        _range = range;
        var currency = _settings.Snapshot(_license.IsPro).DisplayCurrency;
        // The chart follows the unit of the latest tick for this metal in the display currency.
        // With no tick, it uses troy ounces.
        var unit = _pricing.Latest(currency).TryGetValue(_metal, out var tick) ? tick.Unit : MetalUnit.TroyOunce;
        FrameworkElement body;
        try
        {
            var history = await _client.FetchHistoryAsync(_metal, range, currency, unit);
            // Empty history never reaches BuildChart, which reads points[0] and points[^1].
            body = history.Points.Count == 0 ? Caption("No data", SecondaryFg) : BuildChart(history.Points, currency);
        }
        catch (Exception ex)
        {
            // Load is async void, so an exception that escaped here would reach the dispatcher
            // unhandled.
            body = Caption($"Couldn't load the chart: {ex.Message}", DownBrush);
        }
        // A range picked while this one was loading wins.
        if (range != _range) return;

        // Everything is rebuilt on each load, including the range buttons, so the highlighted
        // button always matches the range shown.
        Root.Children.Clear();
        Root.Children.Add(new TextBlock
        {
            Text = _metal.DisplayName(),
            Foreground = PrimaryFg,
            FontSize = 16,
            FontWeight = FontWeights.SemiBold,
        });
        var ranges = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 8, 0, 8) };
        foreach (var r in Enum.GetValues<TimeRange>())
        {
            var button = new Button
            {
                Content = r.DisplayLabel(),
                Foreground = r == range ? PrimaryFg : SecondaryFg,
                FontWeight = r == range ? FontWeights.Bold : FontWeights.Normal,
                Background = Brushes.Transparent,
                BorderBrush = r == range ? PrimaryFg : Brushes.Transparent,
                Padding = new Thickness(8, 2, 8, 2),
                Margin = new Thickness(0, 0, 4, 0),
            };
            // foreach gives each iteration its own r, so each button reloads its own range.
            button.Click += (_, _) => Load(r);
            ranges.Children.Add(button);
        }
        Root.Children.Add(ranges);
        Root.Children.Add(body);
    }

    private static FrameworkElement BuildChart(IReadOnlyList<PricePoint> points, Currency currency)
    {
        var first = points[0];
        var last = points[^1];
        // This is the percent change over the range. For example, 100 to 102 gives 2.
        var change = (last.Value - first.Value) / first.Value * 100m;
        // No change counts as up.
        var brush = change >= 0 ? UpBrush : DownBrush;

        var panel = new StackPanel();
        var summary = new StackPanel { Orientation = Orientation.Horizontal };
        summary.Children.Add(new TextBlock
        {
            Text = PriceFormatter.Full(last.Value, currency),
            Foreground = PrimaryFg,
            FontFamily = new FontFamily("Consolas"),
            FontSize = 14,
            Margin = new Thickness(0, 0, 8, 0),
        });
        // The arrow carries the sign, so the percent is shown as an absolute value.
        summary.Children.Add(Caption($"{(change >= 0 ? "▲" : "▼")} {PriceFormatter.Percent(Math.Abs(change))}", brush));
        panel.Children.Add(summary);

        // Time runs left to right and higher prices sit higher; Stretch.Fill scales the points to
        // the line's box, which follows the window's width.
        panel.Children.Add(new Polyline
        {
            Points = new PointCollection(points.Select(p =>
                new Point((p.Timestamp - first.Timestamp).TotalSeconds, -(double)p.Value))),
            Stroke = brush,
            StrokeThickness = 1.5,
            Stretch = Stretch.Fill,
            Height = 140,
            Margin = new Thickness(0, 8, 0, 0),
        });
        return panel;
    }

    private static TextBlock Caption(string text, Brush foreground) => new()
    {
        Text = text,
        Foreground = foreground,
        FontSize = 12,
        VerticalAlignment = VerticalAlignment.Center,
        TextWrapping = TextWrapping.Wrap,
    };
}
