/*
 * Checks that the settings, license and vault stores save to disk and raise Changed, and that a
 * newly constructed store reads back what an earlier instance saved. The UserFolder base
 * constructor runs before each test and points the stores at a new empty folder, so every test
 * starts from defaults.
 */
namespace SpotBar.Core.Tests;

using SpotBar.Core.Licensing;
using SpotBar.Core.Models;
using SpotBar.Core.Settings;
using SpotBar.Core.Vault;

public class StoreTests : UserFolder
{
    [Fact]
    public void SettingsPersistWithDefaultsAndFreeUserLimits()
    {
        var store = new SettingsStore();
        var changes = 0;
        // Each setter below should raise Changed exactly once, giving the count of 4.
        store.Changed += (_, _) => changes++;
        Assert.Equal(
            new SettingsSnapshot(SettingsDefaults.PrimaryMetal, SettingsDefaults.DisplayCurrency,
                SettingsDefaults.DisplayMode, SettingsDefaults.RefreshIntervalSec, SettingsDefaults.LaunchAtLogin),
            store.Snapshot(pro: true));

        store.SetPrimaryMetal(MetalSeries.Silver);
        store.SetDisplayCurrency(Currency.EUR);
        store.SetDisplayMode(DisplayMode.VaultValue);
        store.SetLaunchAtLogin(true);

        Assert.Equal(4, changes);
        // A second store on the same folder must load the four values saved above.
        var reopened = new SettingsStore();
        Assert.Equal(new SettingsSnapshot(MetalSeries.Silver, Currency.EUR, DisplayMode.VaultValue, 60, true),
            reopened.Snapshot(pro: true));
        // Without pro, metal, currency and mode fall back to Gold, USD and PriceAndDelta, while
        // refresh and launch-at-login keep their stored values.
        Assert.Equal(new SettingsSnapshot(MetalSeries.Gold, Currency.USD, DisplayMode.PriceAndDelta, 60, true),
            reopened.Snapshot(pro: false));

        reopened.SetDisplayMode(DisplayMode.PriceOnly);
        // PriceOnly passes through the free snapshot, unlike VaultValue above.
        Assert.Equal(DisplayMode.PriceOnly, reopened.Snapshot(pro: false).DisplayMode);
    }

    /// <summary>
    /// Cases are a blank code, a wrong prefix, wrong group lengths, a non-hex character and a
    /// well-shaped code that is still refused.
    /// </summary>
    [Theory]
    [InlineData("   ")]
    [InlineData("XB-1234-5678-9ABC-DEF0")]
    [InlineData("SB-12345-678-9ABC-DEF0")]
    [InlineData("SB-1234-5678-9ABC-DEFG")]
    [InlineData("SB-1234-5678-9ABC-0000")]
    public void ActivationRefusesBadCodesAndStoresNothing(string code)
    {
        var license = new LicenseStore();
        var changed = false;
        license.Changed += (_, _) => changed = true;

        Assert.False(license.Activate(code));
        // A refusal must not raise Changed, store the code or grant pro.
        Assert.False(changed);
        Assert.Null(license.StoredCode);
        Assert.False(license.IsPro);
    }

    [Fact]
    public void VaultEntryPersists()
    {
        var vault = new VaultStore();
        var changed = false;
        vault.Changed += (_, _) => changed = true;
        // A fresh folder yields the empty entry.
        Assert.Equal(VaultEntry.Empty, vault.Entry);

        var entry = new VaultEntry(2.5m, MetalUnit.TroyOunce, KaratGrade.K22);
        vault.Save(entry);

        Assert.True(changed);
        // Record equality compares quantity, unit and karat as read back by a new store.
        Assert.Equal(entry, new VaultStore().Entry);
    }
}
