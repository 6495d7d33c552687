namespace SpotBar.Core.Networking;

using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

using SpotBar.Core.Models;

/// <summary>
/// <see cref="IPricingProxyClient"/> over HTTP: <c>GET latest</c> and <c>GET history</c> relative
/// to the proxy's base address, JSON bodies. A failed request throws to the caller.
/// </summary>
public sealed class HttpPricingProxyClient : IPricingProxyClient
{
    /// <summary>The wire's JSON shape: camelCase names, enums by name.</summary>
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter() },
    };

    private readonly HttpClient _http;

    public HttpPricingProxyClient(Uri baseAddress) => _http = new HttpClient { BaseAddress = baseAddress };

    public Task<LatestPricesResponse> FetchLatestAsync(Currency currency, CancellationToken ct = default) =>
        GetAsync<LatestPricesResponse>($"latest?currency={currency.Code()}", ct);

    public Task<HistoryResponse> FetchHistoryAsync(
        MetalSeries series,
        TimeRange range,
        Currency currency,
        MetalUnit unit,
        CancellationToken ct = default) =>
        GetAsync<HistoryResponse>(
            $"history?series={series}&range={range.RawValue()}&currency={currency.Code()}&unit={unit.RawValue()}", ct);

    private async Task<T> GetAsync<T>(string path, CancellationToken ct) =>
        await _http.GetFromJsonAsync<T>(path, Json, ct)
        ?? throw new JsonException($"Empty response from {path}");
}
