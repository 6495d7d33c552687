namespace SpotBar.Core.Conversion;

using SpotBar.Core.Models;

/// <summary>Pure unit arithmetic.</summary>
public static class UnitConversion
{
    /// <summary>Grams per one unit.</summary>
    public static decimal GramsPerUnit(MetalUnit unit) => unit switch
    {
        MetalUnit.Gram => decimal.One,
        MetalUnit.TroyOunce => 31.1034768m,
        MetalUnit.Kilo => 1_000m,
        MetalUnit.Tola => 11.6638038m,
        _ => throw new ArgumentOutOfRangeException(nameof(unit)),
    };

    /// <summary>Converts a quantity (not a price — see <see cref="ConvertPrice"/>) between units.</summary>
    public static decimal Convert(decimal value, MetalUnit from, MetalUnit to)
    {
        if (from == to) return value;
        // Goes through grams. For example, 2 troy ounces become 2 * 31.1034768 / 1 = 62.2069536
        // grams.
        return value * GramsPerUnit(from) / GramsPerUnit(to);
    }

    /// <summary>Converts a price per unit between units.</summary>
    public static decimal ConvertPrice(decimal pricePerUnit, MetalUnit from, MetalUnit to)
    {
        if (from == to) return pricePerUnit;
        // This is the inverse of Convert. For example, 2000 per troy ounce becomes 2000 /
        // 31.1034768, about 64.30 per gram.
        return pricePerUnit / GramsPerUnit(from) * GramsPerUnit(to);
    }
}
