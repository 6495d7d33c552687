using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SpotBar.Core.Formatting;
using SpotBar.Core.Licensing;
using SpotBar.Core.Models;
using SpotBar.Core.Pricing;
using SpotBar.Core.Settings;
using SpotBar.Core.Vault;
using SpotBar.Popover;
using SpotBar.Settings;

namespace SpotBar.Vault;

/// <summary>
/// The user's holdings: quantity, unit and karat, saved to the <see cref="VaultStore"/> (which the
/// tray's vault modes value), and what the saved entry is worth at the primary metal's latest tick.
/// </summary>
public partial class VaultWindow : Window
{
    private readonly VaultStore _vault;
    private readonly MetalPricingService _pricing;
    private readonly SettingsStore _settings;
    private readonly LicenseStore _license;
    private readonly TextBlock _worth = new()
    {
        Foreground = Brushes.White,
        FontFamily = new FontFamily("Consolas"),
        FontSize = 14,
        Margin = new Thickness(8, 4, 8, 4),
    };

    public VaultWindow(VaultStore vault, MetalPricingService pricing, SettingsStore settings, LicenseStore license)
    {
        _vault = vault;
        _pricing = pricing;
        _settings = settings;
        _license = license;
        // Build adds to Root, so it must run after InitializeComponent.
        InitializeComponent();
        // Removed again on close, as the settings window does with the licence store.
        _pricing.SnapshotUpdated += OnSnapshotUpdated;
        // Without this, the service would keep the closed window alive and keep updating it.
        Closed += (_, _) => _pricing.SnapshotUpdated -= OnSnapshotUpdated;
        Build();
        ShowWorth();
    }

    /// <summary>
    /// BeginInvoke runs ShowWorth on the window's dispatcher, because _worth may only be touched
    /// there, whichever thread raises the event.
    /// </summary>
    private void OnSnapshotUpdated(object? sender, PriceSnapshotEventArgs e) =>
        Dispatcher.BeginInvoke(new Action(ShowWorth));

    private void Build()
    {
        var entry = _vault.Entry;
        // Invariant culture here matches the invariant parse on save, so 2.5 round-trips as 2.5
        // rather than 2,5.
        var quantity = new TextBox
        {
            Text = entry.Quantity.ToString(CultureInfo.InvariantCulture),
            Margin = new Thickness(8, 4, 8, 4),
            Padding = new Thickness(8, 4, 8, 4),
        };
        var unit = SettingsWindow.MakeCombo(
            Enum.GetValues<MetalUnit>().Select(u => (u.DisplayLabel(false), (object)u)), entry.Unit, isEnabled: true);
        var karat = SettingsWindow.MakeCombo(
            Enum.GetValues<KaratGrade>().Select(k => ($"{(int)k}K", (object)k)), entry.Karat, isEnabled: true);
        var error = new TextBlock
        {
            Foreground = SettingsWindow.ErrorFg,
            FontSize = 11,
            Margin = new Thickness(8, 4, 8, 0),
            Visibility = Visibility.Collapsed,
        };
        var save = new Button
        {
            Content = "Save",
            Padding = new Thickness(14, 4, 14, 4),
            Margin = new Thickness(8, 8, 8, 0),
            HorizontalAlignment = HorizontalAlignment.Left,
        };
        // A quantity that is not a number is not saved; the error line says so.
        save.Click += (_, _) =>
        {
            // NumberStyles.Number also accepts a sign and thousands separators. A negative amount
            // is saved, and ValueTests shows it valued at 0.
            if (!decimal.TryParse(quantity.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out var amount))
            {
                error.Text = "Quantity must be a number, such as 2.5.";
                error.Visibility = Visibility.Visible;
                return;
            }
            error.Visibility = Visibility.Collapsed;
            // The casts rely on each combo item being a ComboBoxItem whose Tag holds the enum
            // value given to MakeCombo.
            _vault.Save(new VaultEntry(
                amount,
                (MetalUnit)((ComboBoxItem)unit.SelectedItem).Tag,
                (KaratGrade)((ComboBoxItem)karat.SelectedItem).Tag));
            // Worth is refreshed at once rather than on the next price update.
            ShowWorth();
        };

        Root.Children.Add(SettingsWindow.SectionPanel("Holdings",
            FieldLabel("Quantity"), quantity, FieldLabel("Unit"), unit, FieldLabel("Karat (gold only)"), karat, save, error));
        Root.Children.Add(SettingsWindow.SectionPanel("Worth now", _worth));
    }

    private void ShowWorth()
    {
        var snap = _settings.Snapshot(_license.IsPro);
        // Worth uses the saved entry, not unsaved edits. With no tick for the primary metal in the
        // display currency, it shows a dash.
        _worth.Text = _pricing.Latest(snap.DisplayCurrency).TryGetValue(snap.PrimaryMetal, out var tick)
            ? $"{snap.PrimaryMetal.DisplayName()}: {PriceFormatter.Full(_vault.Entry.ValueFor(snap.PrimaryMetal, tick), tick.Currency)}"
            : "—";
    }

    private static TextBlock FieldLabel(string text) => new()
    {
        Text = text,
        Foreground = PopoverWindow.SecondaryFg,
        FontSize = 11,
        Margin = new Thickness(8, 4, 8, 0),
    };
}
