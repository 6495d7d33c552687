namespace SpotBar.Core.Pricing;

using System.Collections.Concurrent;

using SpotBar.Core.Licensing;
using SpotBar.Core.Models;
using SpotBar.Core.Networking;
using SpotBar.Core.Settings;

/// <summary>
/// Polls the pricing proxy for the display currency and keeps the last successful fetch per
/// currency. Refreshes at once on <see cref="Start"/>, then every <c>RefreshIntervalSec</c>, and
/// again whenever the settings or the licence change. <see cref="SnapshotUpdated"/> may be raised
/// off the UI thread.
/// </summary>
public sealed class MetalPricingService
{
    private static readonly IReadOnlyDictionary<MetalSeries, PriceTick> None =
        new Dictionary<MetalSeries, PriceTick>();

    private readonly IPricingProxyClient _client;
    private readonly SettingsStore _settings;
    private readonly LicenseStore _license;
    private readonly ConcurrentDictionary<Currency, IReadOnlyDictionary<MetalSeries, PriceTick>> _latest = new();
    private Timer? _timer;

    public MetalPricingService(IPricingProxyClient client, SettingsStore settings, LicenseStore license)
    {
        _client = client;
        _settings = settings;
        _license = license;
    }

    public event EventHandler<PriceSnapshotEventArgs>? SnapshotUpdated;

    /// <summary>The ticks of the last successful fetch in <paramref name="currency"/>; empty when there is none.</summary>
    public IReadOnlyDictionary<MetalSeries, PriceTick> Latest(Currency currency) =>
        _latest.TryGetValue(currency, out var ticks) ? ticks : None;

    /// <summary>
    /// Fetches the latest prices in the current display currency. A failed fetch keeps the last
    /// prices and raises nothing.
    /// </summary>
    public async Task RefreshAsync(CancellationToken ct = default)
    {
        var currency = _settings.Snapshot(_license.IsPro).DisplayCurrency;
        LatestPricesResponse response;
        try
        {
            response = await _client.FetchLatestAsync(currency, ct);
        }
        catch (Exception)
        {
            return;
        }
        var ticks = response.Ticks.ToDictionary(t => t.Series);
        _latest[currency] = ticks;
        SnapshotUpdated?.Invoke(this, new PriceSnapshotEventArgs(currency, ticks));
    }

    public void Start()
    {
        _settings.Changed += OnInputsChanged;
        _license.Changed += OnInputsChanged;
        _timer = new Timer(_ => _ = RefreshAsync(), null, TimeSpan.Zero, Interval());
    }

    public void Stop()
    {
        _settings.Changed -= OnInputsChanged;
        _license.Changed -= OnInputsChanged;
        _timer?.Dispose();
        _timer = null;
    }

    /// <summary>A new display currency or licence must not wait a whole interval.</summary>
    private void OnInputsChanged(object? sender, EventArgs e) => _timer?.Change(TimeSpan.Zero, Interval());

    private TimeSpan Interval() => TimeSpan.FromSeconds(_settings.Snapshot(_license.IsPro).RefreshIntervalSec);
}
