namespace SpotBar.Core.Models;

public enum DisplayMode
{
    PriceOnly,
    PriceAndDelta,
    VaultValue,
    VaultValueAndDelta,
}
