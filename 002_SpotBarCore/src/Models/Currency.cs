namespace SpotBar.Core.Models;

public enum Currency
{
    USD,
    INR,
    EUR,
    GBP,
    AED,
}
