namespace SpotBar.Core.Tests;

using System.Net;
using System.Net.Sockets;

using PricingProxy;
using SpotBar.Core.Conversion;
using SpotBar.Core.Licensing;
using SpotBar.Core.Models;
using SpotBar.Core.Networking;
using SpotBar.Core.Pricing;
using SpotBar.Core.Settings;

/// <summary>The real client and service against the stand-in proxy on a loopback port.</summary>
public sealed class PricingTests : UserFolder, IDisposable
{
    private const decimal GoldUsd = 3221.35m;
    private readonly PricingProxyServer _server;
    private readonly HttpPricingProxyClient _client;
    private readonly SettingsStore _settings = new();
    private readonly MetalPricingService _service;

    public PricingTests()
    {
        // Port 0 lets the system pick a free loopback port. The probe is stopped so the server can
        // bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _server = new PricingProxyServer(port, Path.Combine(AppContext.BaseDirectory, "prices.json"));
        _server.Start();
        _client = new HttpPricingProxyClient(new Uri($"http://localhost:{port}/"));
        _service = new MetalPricingService(_client, _settings, new LicenseStore());
    }

    public void Dispose()
    {
        _service.Stop();
        _server.Dispose();
    }

    [Fact]
    public async Task RefreshFillsLatestInTheFreeUsersCurrency()
    {
        _settings.SetDisplayCurrency(Currency.EUR);
        PriceSnapshotEventArgs? raised = null;
        _service.SnapshotUpdated += (_, e) => raised = e;

        await _service.RefreshAsync();

        // The user picked EUR but is not Pro, so the refresh fetches USD and the EUR cache stays
        // empty.
        Assert.Equal(Currency.USD, raised!.Currency);
        var latest = _service.Latest(Currency.USD);
        // Order() is needed because dictionary key order is not guaranteed.
        Assert.Equal(MetalSeriesExtensions.AllCases, latest.Keys.Order());
        Assert.Equal(GoldUsd, latest[MetalSeries.Gold].Value);
        // PrevClose is the second-newest gold sample in prices.json.
        Assert.Equal(3214.9m, latest[MetalSeries.Gold].PrevClose);
        Assert.Empty(_service.Latest(Currency.EUR));
    }

    [Fact]
    public async Task StartedServiceRefreshesAtOnceAndOnSettingsChange()
    {
        using var updates = new SemaphoreSlim(0);
        _service.SnapshotUpdated += (_, _) => updates.Release();

        _service.Start();
        // The first wait shows that Start refreshes at once. The second shows that a settings
        // change triggers another refresh. The timeouts make a missed refresh fail instead of
        // hanging.
        Assert.True(await updates.WaitAsync(TimeSpan.FromSeconds(10)));
        _settings.SetDisplayMode(DisplayMode.PriceOnly);
        Assert.True(await updates.WaitAsync(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public async Task OtherCurrencyAndHistoryComeBackConverted()
    {
        var eur = await _client.FetchLatestAsync(Currency.EUR);
        // 0.92 here and 0.79 below must match the EUR and GBP rates in prices.json.
        Assert.Equal(GoldUsd * 0.92m, eur.Ticks.Single(t => t.Series == MetalSeries.Gold).Value);

        var week = await _client.FetchHistoryAsync(MetalSeries.Gold, TimeRange.OneWeek, Currency.GBP, MetalUnit.Gram);
        var day = await _client.FetchHistoryAsync(MetalSeries.Gold, TimeRange.OneDay, Currency.GBP, MetalUnit.Gram);
        var all = await _client.FetchHistoryAsync(MetalSeries.Gold, TimeRange.All, Currency.USD, MetalUnit.TroyOunce);

        // The counts depend on the sample timestamps in prices.json. The server keeps samples at
        // or after the range start, so a sample exactly one range back is included.
        Assert.Equal(5, week.Points.Count);
        Assert.Equal(3, day.Points.Count);
        Assert.Equal(9, all.Points.Count);
        Assert.All(week.Points, p => Assert.Equal(MetalUnit.Gram, p.Unit));
        Assert.Equal(UnitConversion.ConvertPrice(GoldUsd * 0.79m, MetalUnit.TroyOunce, MetalUnit.Gram), week.Points[^1].Value);
    }

    [Fact]
    public async Task FailedFetchKeepsTheLastPrices()
    {
        await _service.RefreshAsync();
        // Closing the listener makes the next refresh fail. The service must swallow that, raise
        // no event, and keep all four prices.
        _server.Dispose();
        var raised = false;
        _service.SnapshotUpdated += (_, _) => raised = true;

        await _service.RefreshAsync();

        Assert.False(raised);
        Assert.Equal(4, _service.Latest(Currency.USD).Count);
        await Assert.ThrowsAsync<HttpRequestException>(() => _client.FetchLatestAsync(Currency.USD));
    }
}
