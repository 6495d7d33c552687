namespace SpotBar.Core.Models;

using static SpotBar.Core.Models.AssetClass;

/// <summary>Precious-metal series the app can track.</summary>
public enum MetalSeries
{
    Gold,
    Silver,
    Platinum,
    Palladium,
}

public static class MetalSeriesExtensions
{
    /// <summary>Every metal, in enum order.</summary>
    public static IReadOnlyList<MetalSeries> AllCases { get; } = Enum.GetValues<MetalSeries>();

    /// <summary>Chemical symbol.</summary>
    public static string SymbolForUI(this MetalSeries m) => m switch
    {
        MetalSeries.Gold => "Au",
        MetalSeries.Silver => "Ag",
        MetalSeries.Platinum => "Pt",
        MetalSeries.Palladium => "Pd",
        _ => throw new ArgumentOutOfRangeException(nameof(m)),
    };

    public static string DisplayName(this MetalSeries m) => m.ToString();
}

/// <summary>Metals are the only asset class.</summary>
public static class MetalUnitExtensions
{
    public static AssetClass AssetClass(this MetalUnit c) => Metals;

    /// <summary>Wire form of the unit.</summary>
    public static string RawValue(this MetalUnit u) => u switch
    {
        MetalUnit.TroyOunce => "troyOunce",
        MetalUnit.Gram => "gram",
        MetalUnit.Tola => "tola",
        MetalUnit.Kilo => "kilo",
        _ => throw new ArgumentOutOfRangeException(nameof(u)),
    };

    public static MetalUnit? FromRawValue(string raw) => raw switch
    {
        "troyOunce" => MetalUnit.TroyOunce,
        "gram" => MetalUnit.Gram,
        "tola" => MetalUnit.Tola,
        "kilo" => MetalUnit.Kilo,
        _ => null,
    };

    public static string DisplayLabel(this MetalUnit u, bool @short) => u switch
    {
        MetalUnit.TroyOunce => @short ? "oz" : "troy ounce",
        MetalUnit.Gram => @short ? "g" : "gram",
        MetalUnit.Tola => @short ? "tola" : "tola",
        MetalUnit.Kilo => @short ? "kg" : "kilogram",
        _ => throw new ArgumentOutOfRangeException(nameof(u)),
    };
}
