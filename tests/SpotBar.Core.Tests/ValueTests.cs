/*
 * Tests pure calculations with no stored state: unit and karat conversion, vault valuation, price
 * formatting, change percentages and the tray text built from settings, tick and vault entry.
 */
namespace SpotBar.Core.Tests;

using SpotBar.Core.Conversion;
using SpotBar.Core.Formatting;
using SpotBar.Core.Models;

public class ValueTests
{
    /// <summary>
    /// Only fills the tick's timestamp; no assertion reads it.
    /// </summary>
    private static readonly DateTimeOffset At = new(2026, 12, 1, 0, 0, 0, TimeSpan.Zero);

    [Fact]
    public void ConversionAndKaratValue()
    {
        // 3110.34768 per troy ounce is 100 per gram.
        Assert.Equal(100m, UnitConversion.ConvertPrice(3110.34768m, MetalUnit.TroyOunce, MetalUnit.Gram));
        Assert.Equal(1m, UnitConversion.Convert(1000m, MetalUnit.Gram, MetalUnit.Kilo));
        // 18 of 24 karats is 0.75, so 10 g at 100 per gram gives 10 × 100 × 0.75 = 750.
        Assert.Equal(750m, KaratGold.Value(KaratGrade.K18, 10m, MetalUnit.Gram, 3110.34768m, MetalUnit.TroyOunce));
    }

    [Fact]
    public void VaultValueAppliesKaratToGoldOnly()
    {
        var tick = new PriceTick(MetalSeries.Gold, 3110.34768m, MetalUnit.TroyOunce, Currency.USD, At, null);
        var entry = new VaultEntry(10m, MetalUnit.Gram, KaratGrade.K18);

        Assert.Equal(750m, entry.ValueFor(MetalSeries.Gold, tick));
        // Silver ignores the karat: 10 g × 100 = 1000, while gold gets the 0.75 factor.
        Assert.Equal(1000m, entry.ValueFor(MetalSeries.Silver, tick));
        // A negative quantity values at zero rather than going negative.
        Assert.Equal(0m, (entry with { Quantity = -1m }).ValueFor(MetalSeries.Gold, tick));
    }

    [Fact]
    public void FormatsCompactAndFullWithSymbols()
    {
        // Compact drops the decimals for 2345.678 but keeps two for 45.678.
        Assert.Equal("$2,346", PriceFormatter.Compact(2345.678m, Currency.USD));
        Assert.Equal("€45.68", PriceFormatter.Compact(45.678m, Currency.EUR));
        // Full prefixes the code and a space for AED, keeping two decimals.
        Assert.Equal("AED 2,345.68", PriceFormatter.Full(2345.678m, Currency.AED));
        Assert.Equal("1.25%", PriceFormatter.Percent(1.2549m));
    }

    [Fact]
    public void ChangeNeedsAReferenceCloseAndASignificantMove()
    {
        PriceTick Tick(decimal value, decimal? prev) =>
            new(MetalSeries.Gold, value, MetalUnit.TroyOunce, Currency.USD, At, prev);

        Assert.Null(Tick(100m, null).ChangePercent);
        Assert.Null(Tick(100m, null).ChangeAbsolute);
        // A zero previous close gives no percentage instead of dividing by zero.
        Assert.Null(Tick(100m, 0m).ChangePercent);
        // (99 − 100) / 100 × 100 = −1.
        Assert.Equal(-1m, Tick(99m, 100m).ChangePercent);
        Assert.Equal(-1m, Tick(99m, 100m).SignificantChangePercent);
        Assert.Equal(0.005m, Tick(100.005m, 100m).ChangePercent);
        // A 0.005% move is below the significance threshold, so only the raw change is reported.
        Assert.Null(Tick(100.005m, 100m).SignificantChangePercent);
    }

    [Fact]
    public void TrayReadoutFollowsTheDisplayMode()
    {
        // 2020 against 2000 is a 1.00% rise.
        var tick = new PriceTick(MetalSeries.Gold, 2020m, MetalUnit.TroyOunce, Currency.USD, At, 2000m);
        var vault = new VaultEntry(2m, MetalUnit.TroyOunce, KaratGrade.K24);
        string Text(DisplayMode mode, PriceTick? t) =>
            TrayReadout.Text(new SettingsSnapshot(MetalSeries.Gold, Currency.USD, mode, 60, false), t, vault);

        Assert.Equal("$2,020", Text(DisplayMode.PriceOnly, tick));
        Assert.Equal("$2,020 ▲ 1.00%", Text(DisplayMode.PriceAndDelta, tick));
        // Vault value is 2 oz × 2020 = 4040; at 1980 it is 3960, down 1.00%.
        Assert.Equal("$4,040", Text(DisplayMode.VaultValue, tick));
        Assert.Equal("$3,960 ▼ 1.00%", Text(DisplayMode.VaultValueAndDelta, tick with { Value = 1980m }));
        // With no previous close the delta is left off; with no tick the text is a dash.
        Assert.Equal("$2,020", Text(DisplayMode.PriceAndDelta, tick with { PrevClose = null }));
        Assert.Equal("—", Text(DisplayMode.PriceOnly, null));
    }
}
