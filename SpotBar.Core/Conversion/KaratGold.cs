namespace SpotBar.Core.Conversion;

using SpotBar.Core.Models;

/// <summary>Karat/purity math.</summary>
public static class KaratGold
{
    /// <summary>
    /// Value of <paramref name="quantity"/> (in <paramref name="quantityUnit"/>) of gold at
    /// the given karat, priced off a spot quote still in its own unit.
    /// </summary>
    public static decimal Value(
        KaratGrade karat,
        decimal quantity,
        MetalUnit quantityUnit,
        decimal spotPricePerUnit,
        MetalUnit spotUnit)
    {
        // The spot quote is first moved into the holding's unit, so a per-ounce quote valued
        // against grams is divided by 31.1034768 before scaling by quantity.
        var spotInQuantityUnit = UnitConversion.ConvertPrice(spotPricePerUnit, spotUnit, quantityUnit);
        return spotInQuantityUnit * quantity * karat.Purity();
    }

    /// <summary>Per-unit effective price (price-style readout, not a holding value).</summary>
    public static decimal PricePerUnit(
        KaratGrade karat,
        decimal spotPricePerUnit,
        MetalUnit spotUnit,
        MetalUnit targetUnit)
    {
        // Same conversion as Value but without quantity, so the result is a price per targetUnit
        // rather than a total.
        var spotInTarget = UnitConversion.ConvertPrice(spotPricePerUnit, spotUnit, targetUnit);
        return spotInTarget * karat.Purity();
    }
}
