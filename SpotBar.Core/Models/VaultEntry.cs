namespace SpotBar.Core.Models;

using SpotBar.Core.Conversion;

/// <summary>The user's current holdings entry — what their vault is worth in the chosen unit.</summary>
public sealed record VaultEntry(decimal Quantity, MetalUnit Unit, KaratGrade Karat)
{
    /// <summary>
    /// With a zero quantity, ValueFor returns 0 without reading the tick, so Empty is worth nothing
    /// at any price, in any series or karat.
    /// </summary>
    public static VaultEntry Empty { get; } = new(Quantity: 0, Unit: MetalUnit.Gram, Karat: KaratGrade.K24);

    /// <summary>
    /// Vault value: a non-positive quantity is worth nothing; gold gets karat purity applied,
    /// every other series is a plain unit conversion of the spot price and ignores karat.
    /// </summary>
    public decimal ValueFor(MetalSeries metal, PriceTick tick) => Quantity <= 0
        ? 0
        : metal switch
        {
            MetalSeries.Gold => KaratGold.Value(Karat, Quantity, Unit, tick.Value, tick.Unit),
            _ => UnitConversion.ConvertPrice(tick.Value, tick.Unit, Unit) * Quantity,
        };
}
