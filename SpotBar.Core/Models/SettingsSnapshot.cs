namespace SpotBar.Core.Models;

/// <summary>Persisted user settings.</summary>
public sealed record SettingsSnapshot(
    MetalSeries PrimaryMetal,
    Currency DisplayCurrency,
    DisplayMode DisplayMode,
    int RefreshIntervalSec,
    bool LaunchAtLogin);
