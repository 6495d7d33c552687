using SpotBar.Core.Models;

namespace SpotBar.Core.Settings;

/// <summary>
/// Fallback values applied when the settings store has no entry for a key; each constant pairs with
/// the same-named key in SettingsKey, and RefreshIntervalSec of 60 means one price refresh per
/// minute.
/// </summary>
public static class SettingsDefaults
{
    /// <summary>The metal the menu bar displays when nothing else is set.</summary>
    public const MetalSeries PrimaryMetal = MetalSeries.Gold;

    /// <summary>Currency used for display.</summary>
    public const Currency DisplayCurrency = Currency.USD;

    /// <summary>Menu bar shows price and delta by default.</summary>
    public const DisplayMode DisplayMode = DisplayMode.PriceAndDelta;

    /// <summary>Polling interval in seconds.</summary>
    public const int RefreshIntervalSec = 60;

    /// <summary>Launch at login disabled until the user opts in.</summary>
    public const bool LaunchAtLogin = false;
}
