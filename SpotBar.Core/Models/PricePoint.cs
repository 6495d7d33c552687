namespace SpotBar.Core.Models;

/// <summary>One sparkline sample.</summary>
public sealed record PricePoint(DateTimeOffset Timestamp, decimal Value, MetalUnit Unit);
