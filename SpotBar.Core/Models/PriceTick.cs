namespace SpotBar.Core.Models;

/// <summary>
/// One live spot price quote.
/// <para>
/// <see cref="Value"/> is quoted per <see cref="Unit"/>; display code must use the unit attached
/// to the tick it is rendering.
/// </para>
/// </summary>
public sealed record PriceTick(
    MetalSeries Series,
    decimal Value,
    MetalUnit Unit,
    Currency Currency,
    DateTimeOffset Timestamp,
    decimal? PrevClose)
{
    /// <summary>% move versus <see cref="PrevClose"/>; null when there is no reference close.</summary>
    public decimal? ChangePercent =>
        PrevClose is null or 0 ? null : (Value - PrevClose.Value) / PrevClose.Value * 100m;

    /// <summary>Absolute move versus <see cref="PrevClose"/>, in <see cref="Currency"/>.</summary>
    public decimal? ChangeAbsolute => PrevClose is { } prev ? Value - prev : null;

    /// <summary>
    /// The % move when it is large enough to be worth showing — filters out
    /// sub-1bp noise that would otherwise flicker the readout for no reason.
    /// </summary>
    public decimal? SignificantChangePercent =>
        ChangePercent is { } p && Math.Abs(p) >= 0.01m ? p : null;
}
