/*
 * Defines the weight units and maps each to a camel-case wire string and back, and to short or
 * long labels; every unit belongs to the Metals asset class.
 */
namespace SpotBar.Core.Models;

using static SpotBar.Core.Models.AssetClass;

/// <summary>Weight units a price or a holding can be expressed in.</summary>
public enum MetalUnit
{
    TroyOunce,
    Gram,
    Tola,
    Kilo,
}

/// <summary>Metals are the only asset class.</summary>
public static class MetalUnitExtensions
{
    public static AssetClass AssetClass(this MetalUnit u) => Metals;

    /// <summary>Wire form of the unit.</summary>
    public static string RawValue(this MetalUnit u) => u switch
    {
        MetalUnit.TroyOunce => "troyOunce",
        MetalUnit.Gram => "gram",
        MetalUnit.Tola => "tola",
        MetalUnit.Kilo => "kilo",
        _ => throw new ArgumentOutOfRangeException(nameof(u)),
    };

    /// <summary>
    /// Reverses RawValue; matching is exact and case-sensitive, so "Gram" or an unknown string
    /// gives null rather than throwing.
    /// </summary>
    public static MetalUnit? FromRawValue(string raw) => raw switch
    {
        "troyOunce" => MetalUnit.TroyOunce,
        "gram" => MetalUnit.Gram,
        "tola" => MetalUnit.Tola,
        "kilo" => MetalUnit.Kilo,
        _ => null,
    };

    /// <summary>
    /// Tola has no abbreviation, so both forms read "tola"; e.g. Kilo gives "kg" short and
    /// "kilogram" long.
    /// </summary>
    public static string DisplayLabel(this MetalUnit u, bool @short) => u switch
    {
        MetalUnit.TroyOunce => @short ? "oz" : "troy ounce",
        MetalUnit.Gram => @short ? "g" : "gram",
        MetalUnit.Tola => @short ? "tola" : "tola",
        MetalUnit.Kilo => @short ? "kg" : "kilogram",
        _ => throw new ArgumentOutOfRangeException(nameof(u)),
    };
}
