/*
 * Lists the supported currencies and gives each a display symbol and a readable name; its code is
 * the enum member name itself.
 */
namespace SpotBar.Core.Models;

public enum Currency
{
    USD,
    INR,
    EUR,
    GBP,
    /// <summary>
    /// AED's symbol is three letters, so PriceFormatter puts a space between it and the amount,
    /// while the one-character symbols attach directly.
    /// </summary>
    AED,
}

public static class CurrencyExtensions
{
    /// <summary>Display symbol; some are longer than one character.</summary>
    public static string Symbol(this Currency c) => c switch
    {
        Currency.USD => "$",
        Currency.INR => "₹",
        Currency.EUR => "€",
        Currency.GBP => "£",
        Currency.AED => "AED",
        _ => throw new ArgumentOutOfRangeException(nameof(c)),
    };

    public static string DisplayName(this Currency c) => c switch
    {
        Currency.USD => "US Dollar",
        Currency.INR => "Indian Rupee",
        Currency.EUR => "Euro",
        Currency.GBP => "British Pound",
        Currency.AED => "UAE Dirham",
        _ => throw new ArgumentOutOfRangeException(nameof(c)),
    };

    /// <summary>ISO 4217 code.</summary>
    public static string Code(this Currency c) => c.ToString();
}
