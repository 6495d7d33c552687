namespace SpotBar.Core.Formatting;

using SpotBar.Core.Models;

/// <summary>The tray icon's text for the primary metal in each <see cref="DisplayMode"/>.</summary>
public static class TrayReadout
{
    /// <returns>A dash when there is no tick for the primary metal.</returns>
    public static string Text(SettingsSnapshot settings, PriceTick? tick, VaultEntry vault)
    {
        if (tick is null) return "—";
        var price = PriceFormatter.Compact(tick.Value, tick.Currency);
        var vaultValue = PriceFormatter.Compact(vault.ValueFor(settings.PrimaryMetal, tick), tick.Currency);
        return settings.DisplayMode switch
        {
            DisplayMode.PriceOnly => price,
            DisplayMode.PriceAndDelta => price + Change(tick),
            DisplayMode.VaultValue => vaultValue,
            DisplayMode.VaultValueAndDelta => vaultValue + Change(tick),
            _ => throw new ArgumentOutOfRangeException(nameof(settings)),
        };
    }

    /// <summary>Arrow and magnitude as the popover shows them; empty without a significant change.</summary>
    private static string Change(PriceTick tick) => tick.SignificantChangePercent is { } pct
        ? $" {(pct >= 0 ? "▲" : "▼")} {PriceFormatter.Percent(Math.Abs(pct))}"
        : "";
}
