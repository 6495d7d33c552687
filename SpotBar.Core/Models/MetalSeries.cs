/*
 * Lists the four tracked metals, with a list of all of them, a chemical symbol for the UI and a
 * display name.
 */
namespace SpotBar.Core.Models;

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

    /// <summary>
    /// The display name is the member name unchanged, e.g. Gold gives "Gold".
    /// </summary>
    public static string DisplayName(this MetalSeries m) => m.ToString();
}
