using System.Windows;
using SpotBar.Chart;
using SpotBar.Core.Formatting;
using SpotBar.Core.Licensing;
using SpotBar.Core.Networking;
using SpotBar.Core.Pricing;
using SpotBar.Core.Settings;
using SpotBar.Core.Vault;
using SpotBar.Popover;
using SpotBar.Settings;
using SpotBar.Vault;
using Forms = System.Windows.Forms;

namespace SpotBar;

/// <summary>
/// The start: creates the stores, the pricing client and service, and the tray icon whose left
/// click toggles the popover; the icon's text is the tray readout for the current display mode.
/// </summary>
public partial class App : Application
{
    private const string DefaultProxyUrl = "http://localhost:5080/";

    private readonly LicenseStore _license = new();
    private readonly SettingsStore _settings = new();
    private readonly VaultStore _vault = new();
    private HttpPricingProxyClient _client = null!;
    private MetalPricingService _pricing = null!;
    private PopoverWindow _popover = null!;
    private Forms.NotifyIcon _tray = null!;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        // SPOTBAR_PROXY_URL points the app at a pricing proxy; the default is the stand-in's.
        var proxyUrl = Environment.GetEnvironmentVariable("SPOTBAR_PROXY_URL") ?? DefaultProxyUrl;
        _client = new HttpPricingProxyClient(new Uri(proxyUrl));
        _pricing = new MetalPricingService(_client, _settings, _license);

        _popover = new PopoverWindow(
            _pricing,
            _settings,
            _license,
            onSelectPrimary: metal => _settings.SetPrimaryMetal(metal),
            onOpenChart: metal => new ChartWindow(_client, _pricing, _settings, _license, metal).Show(),
            onOpenSettings: () => new SettingsWindow(_settings, _license).Show(),
            onOpenVault: () => new VaultWindow(_vault, _pricing, _settings, _license).Show(),
            onQuit: Quit);

        _tray = new Forms.NotifyIcon { Icon = System.Drawing.SystemIcons.Application, Visible = true };
        _tray.MouseClick += (_, args) =>
        {
            if (args.Button == Forms.MouseButtons.Left) _popover.Toggle();
        };

        _pricing.SnapshotUpdated += (_, _) => RefreshTray();
        _settings.Changed += (_, _) => RefreshTray();
        _license.Changed += (_, _) => RefreshTray();
        _vault.Changed += (_, _) => RefreshTray();
        RefreshTray();
        _pricing.Start();
    }

    /// <summary>Sets the icon's text on the UI thread; events may come from any thread.</summary>
    private void RefreshTray() => Dispatcher.BeginInvoke(() =>
    {
        var snap = _settings.Snapshot(_license.IsPro);
        _pricing.Latest(snap.DisplayCurrency).TryGetValue(snap.PrimaryMetal, out var tick);
        _tray.Text = TrayReadout.Text(snap, tick, _vault.Entry);
    });

    private void Quit()
    {
        _pricing.Stop();
        _popover.DisposeSubscriptions();
        _tray.Visible = false;
        _tray.Dispose();
        Shutdown();
    }
}
