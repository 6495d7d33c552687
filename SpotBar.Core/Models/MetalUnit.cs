namespace SpotBar.Core.Models;

/// <summary>Weight units a price or a holding can be expressed in.</summary>
public enum MetalUnit
{
    TroyOunce,
    Gram,
    Tola,
    Kilo,
}
