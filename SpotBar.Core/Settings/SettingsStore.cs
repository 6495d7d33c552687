using System.Text.Json;
using SpotBar.Core.Models;
using SpotBar.Core.Storage;

namespace SpotBar.Core.Settings;

/// <summary>
/// User settings stored under the <see cref="SettingsKey"/> names; a key with no stored value
/// reads as its <see cref="SettingsDefaults"/> constant.
/// </summary>
public sealed class SettingsStore
{
    private const string FileName = "settings.json";

    public event EventHandler? Changed;

    /// <summary>
    /// The current settings. A free user (<paramref name="pro"/> false) gets Gold, USD and no
    /// vault mode: a saved Pro-only choice reads as its default, and the saved value stays.
    /// </summary>
    public SettingsSnapshot Snapshot(bool pro)
    {
        var values = Load();
        var metal = Read(values, SettingsKey.PrimaryMetal, SettingsDefaults.PrimaryMetal);
        var currency = Read(values, SettingsKey.DisplayCurrency, SettingsDefaults.DisplayCurrency);
        var mode = Read(values, SettingsKey.DisplayMode, SettingsDefaults.DisplayMode);
        return new SettingsSnapshot(
            pro || metal == MetalSeries.Gold ? metal : SettingsDefaults.PrimaryMetal,
            pro || currency == Currency.USD ? currency : SettingsDefaults.DisplayCurrency,
            pro || !mode.RequiresPro() ? mode : SettingsDefaults.DisplayMode,
            Read(values, SettingsKey.RefreshIntervalSec, SettingsDefaults.RefreshIntervalSec),
            Read(values, SettingsKey.LaunchAtLogin, SettingsDefaults.LaunchAtLogin));
    }

    public void SetPrimaryMetal(MetalSeries metal) => Write(SettingsKey.PrimaryMetal, metal);

    public void SetDisplayCurrency(Currency currency) => Write(SettingsKey.DisplayCurrency, currency);

    public void SetDisplayMode(DisplayMode mode) => Write(SettingsKey.DisplayMode, mode);

    public void SetLaunchAtLogin(bool enabled) => Write(SettingsKey.LaunchAtLogin, enabled);

    private static Dictionary<string, JsonElement> Load() =>
        JsonStore.Load<Dictionary<string, JsonElement>>(FileName) ?? new();

    private static T Read<T>(Dictionary<string, JsonElement> values, string key, T fallback) =>
        values.TryGetValue(key, out var value) ? value.Deserialize<T>(JsonStore.Options)! : fallback;

    private void Write<T>(string key, T value)
    {
        var values = Load();
        values[key] = JsonSerializer.SerializeToElement(value, JsonStore.Options);
        JsonStore.Save(FileName, values);
        Changed?.Invoke(this, EventArgs.Empty);
    }
}
