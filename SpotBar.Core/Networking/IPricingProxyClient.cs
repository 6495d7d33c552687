namespace SpotBar.Core.Networking;

using SpotBar.Core.Models;

/// <summary>The proxy's read surface — narrow on purpose.</summary>
public interface IPricingProxyClient
{
    /// <summary>Fetches the latest spot quote for every known metal at once.</summary>
    Task<LatestPricesResponse> FetchLatestAsync(Currency currency, CancellationToken ct = default);

    /// <summary>
    /// Unlike FetchLatestAsync, this takes a unit, so the caller picks the unit of the history.
    /// </summary>
    Task<HistoryResponse> FetchHistoryAsync(
        MetalSeries series,
        TimeRange range,
        Currency currency,
        MetalUnit unit,
        CancellationToken ct = default);
}
