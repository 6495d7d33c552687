namespace SpotBar.Core.Networking;

using SpotBar.Core.Models;

/// <summary>History samples of one metal, oldest first.</summary>
public sealed record HistoryResponse(IReadOnlyList<PricePoint> Points);
