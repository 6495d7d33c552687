/*
 * Enumerates the four readout modes, giving each a menu label and marking which ones need Pro.
 */
namespace SpotBar.Core.Models;

public enum DisplayMode
{
    PriceOnly,
    PriceAndDelta,
    /// <summary>
    /// VaultValue and VaultValueAndDelta are the two modes RequiresPro returns true for; the other
    /// two are free.
    /// </summary>
    VaultValue,
    VaultValueAndDelta,
}

public static class DisplayModeExtensions
{
    public static string DisplayName(this DisplayMode m) => m switch
    {
        DisplayMode.PriceOnly => "Price",
        DisplayMode.PriceAndDelta => "Price and change",
        DisplayMode.VaultValue => "Vault value",
        DisplayMode.VaultValueAndDelta => "Vault value and change",
        _ => throw new ArgumentOutOfRangeException(nameof(m)),
    };

    /// <summary>The vault modes are Pro-only.</summary>
    public static bool RequiresPro(this DisplayMode m) =>
        m is DisplayMode.VaultValue or DisplayMode.VaultValueAndDelta;
}
