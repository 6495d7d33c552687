namespace SpotBar.Core.Networking;

using SpotBar.Core.Models;

/// <summary>The latest quote of every metal.</summary>
public sealed record LatestPricesResponse(IReadOnlyList<PriceTick> Ticks);
