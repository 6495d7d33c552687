/*
 * Builds a tabbed settings window whose four tab bodies are created in code from the current state
 * of a SettingsStore and a LicenseStore. The constructor subscribes to the license store's Changed
 * event, and each notification queues a full Rebuild that replaces every tab's content while
 * keeping the selected tab. User edits go straight to the stores through the control handlers: the
 * General tab writes launch-at-login, the Display tab writes metal, currency and tray mode, and
 * the License tab activates or deactivates. Pro status decides which controls are enabled and
 * whether upgrade links appear. A shared helper wraps each group in a titled, bordered panel.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SpotBar.Core.Licensing;
using SpotBar.Core.Models;
using SpotBar.Core.Settings;
using SpotBar.Platform;

namespace SpotBar.Settings;

/// <summary>
/// Tabbed settings window: General / Display / License / About. The window
/// chrome lives in XAML, each tab's content is built programmatically.
/// Settings + License changes flow through the shared stores, and the tabs
/// are rebuilt whenever the license changes.
/// </summary>
public partial class SettingsWindow : Window
{
    /// <summary>
    /// Shared target of every Upgrade and Buy link in the window; it is opened through OpenUrl.
    /// </summary>
    private static readonly Uri UpgradeUrl = new("https://store.example/buy");

    /// <summary>
    /// Static brushes shared by all instances and all rebuilds. New controls created on each
    /// Rebuild reuse them.
    /// </summary>
    private static readonly SolidColorBrush SecondaryFg = new(Color.FromRgb(0x9a, 0x9a, 0x9a));
    private static readonly SolidColorBrush AccentFg = new(Color.FromRgb(0x3f, 0x83, 0xf8));
    internal static readonly SolidColorBrush ErrorFg = new(Color.FromRgb(0xe5, 0x53, 0x53));
    private static readonly SolidColorBrush OkFg = new(Color.FromRgb(0x4c, 0xc2, 0x6f));
    private static readonly SolidColorBrush PanelBg = new(Color.FromRgb(0x26, 0x26, 0x26));
    private static readonly SolidColorBrush BorderBg = new(Color.FromRgb(0x3a, 0x3a, 0x3a));

    /// <summary>
    /// Both stores are supplied by the caller. The window reads from them and writes to them but
    /// does not dispose them.
    /// </summary>
    private readonly SettingsStore _settings;
    private readonly LicenseStore _license;

    /// <summary>
    /// InitializeComponent must run before Rebuild, because Rebuild assigns content to the Tabs and
    /// Tab* elements that the XAML creates.
    /// </summary>
    public SettingsWindow(SettingsStore settings, LicenseStore license)
    {
        _settings = settings;
        _license = license;
        InitializeComponent();
        // The store's delegate keeps this window reachable, so the handler is removed in Closed.
        // Without that, a closed window would still be rebuilt on each license change and could
        // not be collected.
        _license.Changed += OnLicenseChanged;
        Closed += (_, _) => _license.Changed -= OnLicenseChanged;
        Rebuild();
    }

    /// <summary>
    /// Re-renders the tabs on the UI thread whenever the license changes.
    /// </summary>
    private void OnLicenseChanged(object? sender, EventArgs e) =>
        Dispatcher.BeginInvoke(new Action(Rebuild));

    /// <summary>
    /// Rebuild all four tab content panels off the current license + settings
    /// state, keeping the selected tab.
    /// </summary>
    private void Rebuild()
    {
        // SelectedIndex is -1 when no tab is selected, so the fallback is the first tab. If the
        // About tab (index 3) was open, it is selected again after the contents are swapped.
        int keepIndex = Tabs.SelectedIndex < 0 ? 0 : Tabs.SelectedIndex;
        // Every tab is rebuilt, not only the License tab, because the Display and About tabs also
        // read IsPro. Each call creates new controls and handlers, so the old ones are no longer
        // referenced by the window.
        TabGeneral.Content = BuildGeneralTab();
        TabDisplay.Content = BuildDisplayTab();
        TabLicense.Content = BuildLicenseTab();
        TabAbout.Content = BuildAboutTab();
        Tabs.SelectedIndex = keepIndex;
    }

    // ----- General -----

    private FrameworkElement BuildGeneralTab()
    {
        var panel = new StackPanel { Margin = new Thickness(8, 16, 8, 8) };

        // The initial check state comes from the platform's actual launch-at-login state, not from
        // the stored setting, so the box reflects what will really happen at login.
        var launchAtLogin = new CheckBox
        {
            Content = "Launch SpotBar at login",
            Foreground = Brushes.White,
            IsChecked = LaunchAtLogin.IsEnabled,
            Margin = new Thickness(8),
        };

        // Inline error surface — a LaunchAtLogin.SetEnabled failure is shown
        // as a red status line below the toggle instead of being swallowed.
        var error = new TextBlock
        {
            Foreground = ErrorFg,
            FontSize = 11,
            Margin = new Thickness(8, 4, 8, 0),
            Visibility = Visibility.Collapsed,
        };

        // WPF toggles a CheckBox before it raises Click, so IsChecked already holds the value the
        // user just chose.
        launchAtLogin.Click += (_, _) =>
        {
            try
            {
                // The platform change runs before the setting is saved. If SetEnabled throws, the
                // stored value is left untouched and the catch block runs instead.
                LaunchAtLogin.SetEnabled(launchAtLogin.IsChecked == true);
                _settings.SetLaunchAtLogin(launchAtLogin.IsChecked == true);
                error.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                error.Text = $"Couldn't update launch-at-login: {ex.Message}";
                error.Visibility = Visibility.Visible;
                // After a failure the box is reset to the platform's real state, so it does not
                // show a value that was not applied.
                launchAtLogin.IsChecked = LaunchAtLogin.IsEnabled;
            }
        };

        panel.Children.Add(SectionPanel("Startup",
            launchAtLogin,
            error));

        return panel;
    }

    // ----- Display -----

    private FrameworkElement BuildDisplayTab()
    {
        // Read once per build. A later license change is shown only through the Rebuild that
        // OnLicenseChanged queues.
        bool pro = _license.IsPro;

        var panel = new StackPanel { Margin = new Thickness(8, 16, 8, 8) };

        // Passes pro: true to Snapshot. The pickers therefore show the stored choices even when
        // they are disabled for a Free license.
        var snap = ReadRawSnapshot();

        // Metal picker
        var metalCombo = MakeCombo(
            MetalSeriesExtensions.AllCases.Select(m =>
                ($"{m.SymbolForUI()} — {m.DisplayName()}", (object)m)),
            currentValue: snap.PrimaryMetal,
            isEnabled: pro);
        // The handler is attached after MakeCombo has already set the initial SelectedItem, so
        // building the tab does not write the current value back to the store. Only a user
        // selection reaches SetPrimaryMetal.
        metalCombo.SelectionChanged += (_, _) =>
        {
            if (metalCombo.SelectedItem is ComboBoxItem item
                && item.Tag is MetalSeries metal)
            {
                _settings.SetPrimaryMetal(metal);
            }
        };
        // ProGateFooter receives !pro, so the footer appears only for a Free license, matching the
        // disabled picker.
        panel.Children.Add(SectionPanel("Display metal", metalCombo, ProGateFooter(!pro, "Free version: Gold only.")));

        // Currency picker
        var currencyCombo = MakeCombo(
            new[] { Currency.USD, Currency.INR, Currency.EUR, Currency.GBP, Currency.AED }.Select(c =>
                ($"{c.Symbol()} {c.DisplayName()} ({c.Code()})", (object)c)),
            currentValue: snap.DisplayCurrency,
            isEnabled: pro);
        currencyCombo.SelectionChanged += (_, _) =>
        {
            if (currencyCombo.SelectedItem is ComboBoxItem item
                && item.Tag is Currency c)
            {
                _settings.SetDisplayCurrency(c);
            }
        };
        panel.Children.Add(SectionPanel("Display currency", currencyCombo, ProGateFooter(!pro, "Free version: USD only.")));

        // Display mode radios
        var modePanel = new StackPanel { Margin = new Thickness(0, 4, 0, 0) };
        // The order of this array is the order of the radio buttons on screen.
        DisplayMode[] all =
        {
            DisplayMode.PriceOnly,
            DisplayMode.PriceAndDelta,
            DisplayMode.VaultValue,
            DisplayMode.VaultValueAndDelta,
        };
        foreach (var mode in all)
        {
            // A mode is locked only if it needs Pro and the license is Free. A locked mode is
            // disabled and greyed but can still show as checked when it is the stored mode.
            bool locked = mode.RequiresPro() && !pro;
            string label = locked ? $"{mode.DisplayName()} — Pro" : mode.DisplayName();
            // The shared GroupName makes the four buttons mutually exclusive. IsChecked is set
            // here, before Checked is subscribed below, so the initial check does not call
            // SetDisplayMode.
            var rb = new RadioButton
            {
                Content = label,
                GroupName = "DisplayMode",
                IsChecked = mode == snap.DisplayMode,
                IsEnabled = !locked,
                Foreground = locked ? SecondaryFg : Brushes.White,
                Margin = new Thickness(8, 4, 8, 4),
                Tag = mode,
            };
            // Checked fires only for the button that becomes selected. Unchecking the previous
            // button does not write anything.
            rb.Checked += (_, _) =>
            {
                if (rb.Tag is DisplayMode dm)
                {
                    _settings.SetDisplayMode(dm);
                }
            };
            modePanel.Children.Add(rb);
        }
        panel.Children.Add(SectionPanel("Tray display", modePanel,
            ProGateFooter(!pro, "Vault modes require Pro.")));

        return panel;
    }

    /// <summary>Read all settings raw, regardless of the license state.</summary>
    private SettingsSnapshot ReadRawSnapshot() => _settings.Snapshot(pro: true);

    /// <summary>
    /// Builds a ComboBox preloaded with WPF <see cref="ComboBoxItem"/> entries.
    /// Each (string, object) tuple is rendered as Content = first element and
    /// Tag = second element — the object carries through SelectionChanged so
    /// the caller can pattern-match without parsing display text.
    /// </summary>
    internal static ComboBox MakeCombo<T>(IEnumerable<(string Title, object Tag)> entries, T currentValue, bool isEnabled)
    {
        // When isEnabled is false, the stored selection is still shown but cannot be changed.
        var combo = new ComboBox { Margin = new Thickness(8, 4, 8, 4), Padding = new Thickness(8, 4, 8, 4), IsEnabled = isEnabled };
        foreach (var entry in entries)
        {
            var (title, tag) = entry;
            var item = new ComboBoxItem { Content = title, Tag = tag };
            combo.Items.Add(item);
            // The boxed tag is compared with the boxed currentValue. If nothing matches, the combo
            // opens with no selection. If several entries match, the last one wins. The entries
            // sequence is enumerated only once, here.
            if (Equals(tag, currentValue)) combo.SelectedItem = item;
        }
        return combo;
    }

    /// <summary>
    /// Render the "this changes require Pro" message under a Pro-gated section.
    /// Renders nothing for Pro users (the section is editable instead).
    /// </summary>
    private FrameworkElement ProGateFooter(bool active, string message)
    {
        // The inactive case returns a collapsed, empty element instead of null, so callers can
        // always pass the result to SectionPanel. Collapsed takes no layout space.
        if (!active) return new TextBlock { Visibility = Visibility.Collapsed };

        var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(8, 0, 8, 8) };
        row.Children.Add(new TextBlock
        {
            Text = "",
            FontFamily = new FontFamily("Segoe MDL2 Assets"),
            Foreground = SecondaryFg,
            FontSize = 11,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 6, 0),
        });
        row.Children.Add(new TextBlock
        {
            Text = message,
            Foreground = SecondaryFg,
            FontSize = 11,
            VerticalAlignment = VerticalAlignment.Center,
        });

        var upgrade = new TextBlock
        {
            Text = "Upgrade",
            Foreground = AccentFg,
            FontSize = 11,
            FontWeight = FontWeights.SemiBold,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(8, 0, 0, 0),
            Cursor = Cursors.Hand,
        };
        // Shares the same target and error handling as the other buy links.
        upgrade.MouseLeftButtonUp += (_, _) => OpenUrl(UpgradeUrl);
        row.Children.Add(upgrade);

        return row;
    }

    // ----- License -----

    private FrameworkElement BuildLicenseTab()
    {
        var panel = new StackPanel { Margin = new Thickness(8, 16, 8, 8) };

        // Exactly one of the two layouts is built. A Pro license shows the active section, and any
        // other state shows activation plus the buy prompt.
        if (_license.IsPro)
        {
            panel.Children.Add(BuildActiveLicenseSection());
        }
        else
        {
            panel.Children.Add(BuildActivationSection());
            panel.Children.Add(BuildBuyCta());
        }
        return panel;
    }

    private FrameworkElement BuildActiveLicenseSection()
    {
        var section = new StackPanel { Margin = new Thickness(8) };

        // Pro badge + headline
        var headline = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 8) };
        headline.Children.Add(new TextBlock
        {
            Text = "",
            FontFamily = new FontFamily("Segoe MDL2 Assets"),
            FontSize = 32,
            Foreground = OkFg,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 12, 0),
        });
        var text = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        text.Children.Add(new TextBlock
        {
            Text = "Pro license active",
            FontSize = 16,
            FontWeight = FontWeights.SemiBold,
            Foreground = Brushes.White,
        });
        // The date line is added only when the store has an activation time. It is formatted as a
        // short local date.
        if (_license.ActivatedAt is { } at)
        {
            text.Children.Add(new TextBlock
            {
                Text = $"Activated {at.LocalDateTime:d}",
                Foreground = SecondaryFg,
                FontSize = 11,
                Margin = new Thickness(0, 2, 0, 2),
            });
        }
        // A missing stored code shows as an empty line rather than being skipped.
        text.Children.Add(new TextBlock
        {
            Text = _license.StoredCode ?? "",
            FontFamily = new FontFamily("Consolas"),
            FontSize = 11,
            Foreground = SecondaryFg,
        });
        headline.Children.Add(text);
        section.Children.Add(headline);

        // Deactivate
        var btn = new Button
        {
            Content = "Deactivate license",
            Foreground = ErrorFg,
            Background = Brushes.Transparent,
            BorderBrush = ErrorFg,
            Padding = new Thickness(10, 4, 10, 4),
            HorizontalAlignment = HorizontalAlignment.Left,
            Margin = new Thickness(0, 4, 0, 0),
            Cursor = Cursors.Hand,
        };
        // No rebuild happens here. Switching to the activation layout depends on the store raising
        // Changed, which OnLicenseChanged handles.
        btn.Click += (_, _) => _license.Deactivate();
        section.Children.Add(btn);

        return SectionPanel("License", section);
    }

    private FrameworkElement BuildActivationSection()
    {
        var section = new StackPanel { Margin = new Thickness(8) };

        section.Children.Add(new TextBlock
        {
            Text = "Already have a license?",
            Foreground = SecondaryFg,
            FontSize = 11,
            Margin = new Thickness(0, 0, 0, 6),
        });

        var input = new TextBox
        {
            FontFamily = new FontFamily("Consolas"),
            Padding = new Thickness(8, 6, 8, 6),
            Margin = new Thickness(0, 0, 0, 8),
            Background = PanelBg,
            Foreground = Brushes.White,
            BorderBrush = BorderBg,
            CaretBrush = Brushes.White,
            Tag = "SB-XXXX-XXXX-XXXX-XXXX",
        };
        // Manual placeholder via an overlaid TextBlock so we render the hint
        // text without polluting the input string.
        section.Children.Add(WithPlaceholder(input, "SB-XXXX-XXXX-XXXX-XXXX"));

        var row = new StackPanel { Orientation = Orientation.Horizontal };
        var activate = new Button
        {
            Content = "Activate",
            Padding = new Thickness(14, 6, 14, 6),
            Foreground = Brushes.White,
            Background = AccentFg,
            BorderBrush = AccentFg,
            IsEnabled = false,
            Cursor = Cursors.Hand,
        };
        var status = new TextBlock
        {
            Margin = new Thickness(10, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
        };

        // Activate stays disabled until the text has a non-whitespace character. Input of only
        // spaces hides the placeholder (which checks IsNullOrEmpty) but keeps the button off.
        input.TextChanged += (_, _) => activate.IsEnabled = !string.IsNullOrWhiteSpace(input.Text);
        // The raw text, untrimmed, is passed to the store, which alone decides whether it is
        // valid.
        activate.Click += (_, _) =>
        {
            var code = input.Text;
            // Activate's result only sets the status line. Any switch to the active-license layout
            // comes through the Changed subscription.
            if (_license.Activate(code))
            {
                status.Text = "Activated";
                status.Foreground = OkFg;
                // Clearing the box raises TextChanged, which disables Activate again and makes the
                // placeholder visible.
                input.Text = "";
            }
            else
            {
                status.Text = "Invalid code";
                status.Foreground = ErrorFg;
            }
        };

        row.Children.Add(activate);
        row.Children.Add(status);
        section.Children.Add(row);

        return SectionPanel("Activation", section);
    }

    private FrameworkElement BuildBuyCta()
    {
        var section = new StackPanel { Margin = new Thickness(8) };

        // A clickable, underlined TextBlock used as a link. It has the same effect as the Upgrade
        // link in ProGateFooter.
        var cta = new TextBlock
        {
            Text = "Buy SpotBar Pro — $19.99",
            FontSize = 14,
            FontWeight = FontWeights.SemiBold,
            Foreground = AccentFg,
            Cursor = Cursors.Hand,
            Margin = new Thickness(0, 0, 0, 6),
            TextDecorations = TextDecorations.Underline,
        };
        cta.MouseLeftButtonUp += (_, _) => OpenUrl(UpgradeUrl);
        section.Children.Add(cta);

        section.Children.Add(new TextBlock
        {
            Text = "One-time purchase, no subscription. Unlocks all 4 metals, all 5 currencies, and the Vault tray modes.",
            Foreground = SecondaryFg,
            FontSize = 11,
            TextWrapping = TextWrapping.Wrap,
        });

        return SectionPanel("Don't have a license?", section);
    }

    // ----- About -----

    private FrameworkElement BuildAboutTab()
    {
        string version = typeof(SettingsWindow).Assembly.GetName().Version?.ToString(3) ?? "1.0.0";

        var panel = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 32, 0, 0),
        };

        panel.Children.Add(new TextBlock
        {
            Text = "SpotBar",
            FontSize = 28,
            FontWeight = FontWeights.Bold,
            Foreground = Brushes.White,
            HorizontalAlignment = HorizontalAlignment.Center,
        });

        var versionRow = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 4, 0, 0),
        };
        versionRow.Children.Add(new TextBlock
        {
            Text = $"v{version}",
            Foreground = SecondaryFg,
            FontSize = 12,
        });
        // The Pro/Free suffix is read at build time and is refreshed on the next Rebuild after a
        // license change.
        versionRow.Children.Add(new TextBlock
        {
            Text = _license.IsPro ? "  •  Pro" : "  •  Free",
            FontSize = 12,
            FontWeight = FontWeights.SemiBold,
            Foreground = _license.IsPro ? OkFg : SecondaryFg,
        });
        panel.Children.Add(versionRow);

        // The purchase link on the About tab is shown only for a Free license.
        if (!_license.IsPro)
        {
            var upgrade = new TextBlock
            {
                Text = "Buy SpotBar Pro — $19.99",
                FontSize = 13,
                FontWeight = FontWeights.SemiBold,
                Foreground = AccentFg,
                HorizontalAlignment = HorizontalAlignment.Center,
                Cursor = Cursors.Hand,
                Margin = new Thickness(0, 16, 0, 0),
                TextDecorations = TextDecorations.Underline,
            };
            upgrade.MouseLeftButtonUp += (_, _) => OpenUrl(UpgradeUrl);
            panel.Children.Add(upgrade);
        }

        // The year is read each time the tab is built, so a rebuild shows the current year.
        panel.Children.Add(new TextBlock
        {
            Text = $"© {DateTime.Now.Year} SpotBar",
            Foreground = SecondaryFg,
            FontSize = 11,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 18, 0, 0),
        });

        return panel;
    }

    // ----- Helpers -----

    /// <summary>
    /// Standardised section panel: rounded border with a small title row
    /// plus arbitrary content children underneath.
    /// </summary>
    internal static FrameworkElement SectionPanel(string title, params FrameworkElement[] children)
    {
        // Every section uses the same shared background and border brushes, plus a bottom margin
        // that spaces stacked sections apart.
        var border = new Border
        {
            Background = PanelBg,
            BorderBrush = BorderBg,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            Margin = new Thickness(0, 0, 0, 12),
            Padding = new Thickness(4, 8, 4, 8),
        };
        var inner = new StackPanel();
        inner.Children.Add(new TextBlock
        {
            Text = title,
            Foreground = SecondaryFg,
            FontSize = 11,
            FontWeight = FontWeights.SemiBold,
            Margin = new Thickness(8, 2, 8, 6),
        });
        // Children keep their argument order below the title. With no children, the panel holds
        // only the title.
        foreach (var child in children) inner.Children.Add(child);
        border.Child = inner;
        return border;
    }

    /// <summary>
    /// Wraps a TextBox with an overlay TextBlock for placeholder text that
    /// hides as soon as the user types.
    /// </summary>
    private static FrameworkElement WithPlaceholder(TextBox box, string placeholder)
    {
        var grid = new Grid();
        var hint = new TextBlock
        {
            Text = placeholder,
            Foreground = SecondaryFg,
            FontFamily = new FontFamily("Consolas"),
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(10, 0, 0, 0),
            IsHitTestVisible = false,
        };
        // The hint is updated only on TextChanged. It starts visible because the box is empty when
        // created, and it reappears whenever the text is cleared, including by code.
        box.TextChanged += (_, _) => hint.Visibility = string.IsNullOrEmpty(box.Text)
            ? Visibility.Visible
            : Visibility.Collapsed;
        // Both elements share the single Grid cell. The hint is added second so it draws over the
        // box, and IsHitTestVisible = false lets clicks pass through to the TextBox.
        grid.Children.Add(box);
        grid.Children.Add(hint);
        return grid;
    }

    /// <summary>Fire-and-forget browser launch with browser-not-found surfaced as a MessageBox.</summary>
    private static void OpenUrl(Uri url)
    {
        try
        {
            // UseShellExecute = true makes the shell open the URL with its default handler.
            // Without it, Process.Start on .NET would try to run the URL as an executable.
            Process.Start(new ProcessStartInfo(url.ToString()) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            // Any launch failure is reported in a message box and is not rethrown, so a link click
            // never escapes its event handler.
            MessageBox.Show($"Couldn't open browser: {ex.Message}", "SpotBar");
        }
    }
}
