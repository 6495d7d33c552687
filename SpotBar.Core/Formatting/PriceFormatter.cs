namespace SpotBar.Core.Formatting;

using System.Globalization;

using SpotBar.Core.Models;

/// <summary>
/// Currency-aware price rendering. Uses <see cref="CultureInfo.InvariantCulture"/> throughout.
/// </summary>
public static class PriceFormatter
{
    /// <summary>Ticker-ready: high-value spot prices drop the decimals so the readout stays compact.</summary>
    public static string Compact(decimal value, Currency currency)
    {
        // Negative values are always below 100, so they keep two decimals. N0 rounds, so 2345.67
        // shows as 2,346.
        var digits = value >= 100 ? 0 : 2;
        return Format(value, currency, digits);
    }

    public static string Full(decimal value, Currency currency) => Format(value, currency, 2);

    public static string Percent(decimal value) =>
        value.ToString("0.00", CultureInfo.InvariantCulture) + "%";

    private static string Format(decimal value, Currency currency, int digits)
    {
        var symbol = currency.Symbol();
        // Under the invariant culture, N adds comma group separators and a period decimal point.
        var amount = value.ToString("N" + digits.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        // Single-character symbols attach directly; longer ones get a space.
        return symbol.Length <= 1 ? $"{symbol}{amount}" : $"{symbol} {amount}";
    }
}
