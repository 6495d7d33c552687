/*
 * Gives a fixed string key for each setting, with one key named after each of the five constants
 * in SettingsDefaults.
 */
namespace SpotBar.Core.Settings;

/// <summary>Stable keys for the settings store.</summary>
public static class SettingsKey
{
    public const string PrimaryMetal = "primaryMetal";
    public const string DisplayCurrency = "displayCurrency";
    public const string DisplayMode = "displayMode";
    public const string RefreshIntervalSec = "refreshIntervalSec";
    public const string LaunchAtLogin = "launchAtLogin";
}
