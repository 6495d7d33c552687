// Stand-in for the SpotBar pricing proxy, a server that cannot be had here.
namespace PricingProxy;

using System.Net;
using System.Text.Json;

using SpotBar.Core.Conversion;
using SpotBar.Core.Models;
using SpotBar.Core.Networking;

/// <summary>
/// Serves <c>GET /latest?currency=</c> and <c>GET /history?series=&amp;range=&amp;currency=&amp;unit=</c>
/// on <c>localhost</c> from a data file of dated USD-per-troy-ounce samples per metal and USD
/// exchange rates for the other currencies.
/// </summary>
public sealed class PricingProxyServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly PriceData _data;

    public PricingProxyServer(int port, string dataPath)
    {
        _data = JsonSerializer.Deserialize<PriceData>(File.ReadAllText(dataPath), HttpPricingProxyClient.Json)!;
        _listener.Prefixes.Add($"http://localhost:{port}/");
    }

    public void Start()
    {
        _listener.Start();
        _ = Task.Run(ServeAsync);
    }

    public void Dispose() => _listener.Close();

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }
            using var response = context.Response;
            try
            {
                var body = Answer(context.Request);
                response.ContentType = "application/json";
                await JsonSerializer.SerializeAsync(response.OutputStream, body, HttpPricingProxyClient.Json);
            }
            catch (Exception)
            {
                response.StatusCode = 400;
            }
        }
    }

    private object Answer(HttpListenerRequest request)
    {
        var query = request.QueryString;
        var currency = Enum.Parse<Currency>(query["currency"]!);
        var rate = currency == Currency.USD ? 1m : _data.Rates[currency];
        switch (request.Url!.AbsolutePath)
        {
            case "/latest":
                return new LatestPricesResponse(_data.Samples.Select(pair =>
                {
                    var samples = pair.Value;
                    var newest = samples[^1];
                    decimal? prev = samples.Count > 1 ? samples[^2].Value * rate : null;
                    return new PriceTick(pair.Key, newest.Value * rate, MetalUnit.TroyOunce, currency, newest.Timestamp, prev);
                }).ToList());
            case "/history":
                var series = _data.Samples[Enum.Parse<MetalSeries>(query["series"]!)];
                var range = Enum.GetValues<TimeRange>().Single(r => r.RawValue() == query["range"]);
                var unit = MetalUnitExtensions.FromRawValue(query["unit"]!) ?? throw new FormatException(query["unit"]);
                var from = Since(range, series[^1].Timestamp);
                return new HistoryResponse(series
                    .Where(s => s.Timestamp >= from)
                    .Select(s => new PricePoint(
                        s.Timestamp, UnitConversion.ConvertPrice(s.Value * rate, MetalUnit.TroyOunce, unit), unit))
                    .ToList());
            default:
                throw new KeyNotFoundException(request.Url.AbsolutePath);
        }
    }

    /// <summary>The start of <paramref name="range"/> counted back from the newest sample.</summary>
    private static DateTimeOffset Since(TimeRange range, DateTimeOffset newest) => range switch
    {
        TimeRange.OneDay => newest.AddDays(-1),
        TimeRange.OneWeek => newest.AddDays(-7),
        TimeRange.OneMonth => newest.AddMonths(-1),
        TimeRange.ThreeMonths => newest.AddMonths(-3),
        TimeRange.OneYear => newest.AddYears(-1),
        _ => DateTimeOffset.MinValue,
    };
}

/// <summary>Shape of <c>prices.json</c>: samples oldest first.</summary>
public sealed record PriceData(
    Dictionary<MetalSeries, List<PriceSample>> Samples,
    Dictionary<Currency, decimal> Rates);

/// <summary>One dated USD-per-troy-ounce sample.</summary>
public sealed record PriceSample(DateTimeOffset Timestamp, decimal Value);
