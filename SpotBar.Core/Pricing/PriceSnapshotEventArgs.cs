namespace SpotBar.Core.Pricing;

using SpotBar.Core.Models;

/// <summary>The ticks of one successful fetch, keyed by metal, in <see cref="Currency"/>.</summary>
public sealed class PriceSnapshotEventArgs(Currency currency, IReadOnlyDictionary<MetalSeries, PriceTick> ticks)
    : EventArgs
{
    public Currency Currency { get; } = currency;

    public IReadOnlyDictionary<MetalSeries, PriceTick> Ticks { get; } = ticks;
}
